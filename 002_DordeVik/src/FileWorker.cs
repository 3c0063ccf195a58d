/*
 * Wraps System.IO file and directory calls behind IFileWorker and adds Android-specific storage
 * locations and runtime permission requests. App data lives in a ValdazoCheck folder inside the
 * app's external files directory, or inside the user documents folder when that directory is
 * unavailable. GetValdazoPath builds and creates that folder, and the report and photo paths are
 * derived from it. SaveToDownloads writes into shared external storage through Java IO instead.
 * CheckPermissions asks for camera, location and network state one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CaltaLix.Interfaces;
using Microsoft.Maui.ApplicationModel;

namespace DordeVik
{
    public class FileWorker : IFileWorker
    {
        public void FileDelete(string filename)
        {
            File.Delete(filename);
        }
        public void DirectoryDelete(string filename)
        {
            // Passing true removes the directory together with its contents; without it a
            // non-empty directory makes Directory.Delete throw.
            Directory.Delete(filename, true);
        }
        public bool FileExists(string filename)
        {
            return File.Exists(filename);
        }
        public IEnumerable<string> GetFiles(string path)
        {
            // A missing directory gives an empty list instead of an exception. The existence check
            // resolves a relative path under the ValdazoCheck root, while an absolute path is
            // checked as given.
            if (!DirectoryExists(path)) return new List<string>();
            return Directory.GetFiles(path);
        }
        public IEnumerable<string> GetDirectories(string path)
        {
            if (!DirectoryExists(path)) return new List<string>();
            return Directory.GetDirectories(path);
        }
        public async Task<string> LoadTextAsync(string filename)
        {
            using var sr = File.OpenText(filename);
            return await sr.ReadToEndAsync();
        }
        public string LoadText(string filename)
        {
            using var sr = File.OpenText(filename);
            return sr.ReadToEnd();
        }
        public async Task SaveTextAsync(string filename, string text)
        {
            // StreamWriter(string) creates the file or truncates an existing one, so the text
            // replaces earlier content.
            var sw = new StreamWriter(filename);
            try
            {
                await sw.WriteAsync(text);
                await sw.FlushAsync();
            }
            finally
            {
                // Disposing in finally releases the file handle even when the write or flush
                // throws.
                if (sw != null) await sw.DisposeAsync();
            }
        }
        public string GetDocsPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        public Stream GetStream(string path)
        {
            // A blank path returns null instead of throwing, so callers must check for null. The
            // caller owns the returned stream and must dispose it.
            if (string.IsNullOrWhiteSpace(path)) return null;
            return File.OpenRead(path);
        }
        public bool DirectoryExists(string path)
        {
            // Path.Combine returns the second argument unchanged when it is rooted, so absolute
            // paths skip the root. Calling GetValdazoPath also creates the root folder as a side
            // effect.
            return Directory.Exists(Path.Combine(GetValdazoPath(""), path));
        }
        public void DirectoryCreate(string path)
        {
            if (!DirectoryExists(path))
            {
                // The directory is created from the path as given, which is relative to the
                // working directory when the path is not rooted.
                Directory.CreateDirectory(path);
            }
        }
        /// <summary>
        /// Each missing level is created before returning, so the result always exists. For
        /// example, "reports/" gives "&lt;external files dir&gt;/ValdazoCheck/reports/".
        /// </summary>
        public static string GetValdazoPath(string additionalPath = "")
        {
            string doc = Android.App.Application.Context.GetExternalFilesDir(null)?.AbsolutePath
                         ?? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string valdazo = Path.Combine(doc, "ValdazoCheck/");
            if (!Directory.Exists(valdazo))
            {
                Directory.CreateDirectory(valdazo);
            }

            if (!string.IsNullOrWhiteSpace(additionalPath))
            {
                string path = Path.Combine(valdazo, additionalPath);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
            return valdazo;
        }
        public string GetReportsPath()
        {
            return GetValdazoPath("reports/");
        }

        /// <summary>
        /// Requests run in a fixed order and stop at the first one not granted, so later
        /// permissions are not asked for. The result is true only when camera, location and network
        /// state are all granted.
        /// </summary>
        public async Task<bool> CheckPermissions()
        {
            var cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();

            if (cameraStatus != PermissionStatus.Granted)
            {
                return false;
            }

            var locationStatus = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

            if (locationStatus != PermissionStatus.Granted)
            {
                return false;
            }

            var netstateStatus = await Permissions.RequestAsync<Permissions.NetworkState>();

            if (netstateStatus != PermissionStatus.Granted)
            {
                return false;
            }

            return true;
        }

        public void FileCopy(string source, string dest)
        {
            // File.Copy without the overwrite flag throws when dest already exists.
            File.Copy(source, dest);
        }

        public string GetMyPicturesPath() => Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        public string GetReportPhotosFolder(string uniqueId)
        {
            // For uniqueId "42" this gives ".../ValdazoCheck/reports/42/Photo/". Only the reports
            // folder is created here; the photo folder itself is not.
            return Path.Combine(GetReportsPath(), $"{uniqueId}/Photo/");
        }
        public async Task WriteAllBytes(string path, byte[] bytes)
        {
            await File.WriteAllBytesAsync(path, bytes);
        }
        public async Task<byte[]> ReadAllBytes(string path)
        {
            return await File.ReadAllBytesAsync(path);
        }
        public void WriteAllText(string path, string text)
        {
            File.WriteAllText(path,text);
        }

        public void AppendText(string path, string text)
        {
            File.AppendAllText(path , text);
        }

        public async Task<string> SaveToDownloads(string fileName, string contentType, MemoryStream stream)
        {
                string path;
                // Emulated external storage uses its Downloads folder. Otherwise the public
                // Documents directory is used as the base.
                if (Android.OS.Environment.IsExternalStorageEmulated && Android.OS.Environment.ExternalStorageDirectory != null)
                {
                    path = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, Android.OS.Environment.DirectoryDownloads ?? String.Empty);
                }
                else
                {
                    path = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments).AbsolutePath;
                }

                // Mkdirs creates any missing parent folders, and its boolean result is ignored.
                var dir = new Java.IO.File(Path.Combine(path + "/", "ValdazoCheck/Reports/"));
                dir.Mkdirs();

                var file = new Java.IO.File(dir, fileName);
                // Deleting an existing file first makes the new content replace it rather than mix
                // with it.
                if (file.Exists())
                    file.Delete();



                var outs = new Java.IO.FileOutputStream(file);
                try
                {
                    // ToArray copies the whole MemoryStream buffer regardless of its current
                    // Position.
                    await outs.WriteAsync(stream.ToArray());
                    outs.Flush();
                }
                finally
                {
                    outs.Close();
                }
            return file.AbsolutePath;
        }

        public async Task WriteStream(string path, Stream stream)
        {
            await using var file = File.Create(path);

            // Rewinding makes the whole stream get copied even if it was already read, so the
            // stream must be seekable. File.Create overwrites any existing file.
            stream.Seek(0, SeekOrigin.Begin);
            await stream.CopyToAsync(file);
        }
    }
}
