/*
 * Checks a server endpoint for a newer app version, downloads the APK into the Updates subfolder
 * of the app data root, and hands it to the Android package installer. Each download stores
 * update.apk together with a version.json describing it. GetDownloadedUpdateAsync treats that pair
 * as a pending update only while its version is newer than the installed one, and deletes the
 * folder otherwise. Every public method catches exceptions, logs them and returns null, 0 or
 * nothing instead of throwing. The usual order is CheckForUpdatesAsync, DownloadApkAsync, then
 * InstallApk, while GetDownloadedUpdateAsync lets a previous download be reused.
 */
using DordeVik.Interfaces;
using DordeVik.Models;
using CaltaLix.Interfaces;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using AndroidX.Core.Content;
using Android.Content;
using Android.Net;
using Android.OS;
using DordeVik.Services;

namespace DordeVik
{
    public class UpdateService : IUpdateService
    {
        private readonly IFileWorker _fileWorker;
        private readonly IServerExchange _serverExchange;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILogger<UpdateService> _logger;
        /// <summary>
        /// Both files live in the same Updates folder, so deleting that folder removes the APK and
        /// its version record together.
        /// </summary>
        private const string UpdateFolderName = "Updates";
        private const string ApkFileName = "update.apk";
        private const string VersionFileName = "version.json";
        public UpdateService(IFileWorker fileWorker,
            IServerExchange serverExchange,
            IHttpClientFactory httpClientFactory, LoggingService loggingService)
        {
            _fileWorker = fileWorker;
            _serverExchange = serverExchange;
            _httpClientFactory = httpClientFactory;
            _logger = loggingService.CreateLogger<UpdateService>();
        }
        /// <summary>
        /// Получает текущую версию приложения
        /// </summary>
        public string GetCurrentVersion()
        {
            try
            {
                var context = Android.App.Application.Context;
                var packageInfo = context?.PackageManager?.GetPackageInfo(context.PackageName!, 0);
                // When the package info or its VersionName is unavailable, "1.0.0" is used, and
                // the same happens on an exception. Version comparisons then run against that
                // value.
                return packageInfo?.VersionName ?? "1.0.0";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting current version");
                return "1.0.0";
            }
        }
        /// <summary>
        /// Проверяет наличие обновлений на сервере
        /// </summary>
        public async Task<VersionInfo?> CheckForUpdatesAsync()
        {
            try
            {
                using var client = _httpClientFactory.CreateClient();
                // The URL is built by plain concatenation, so UriApi must already end with a path
                // separator.
                var response = await client.GetAsync($"{_serverExchange.UriApi}update/check");
                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogWarning($"Failed to check for updates: {response.StatusCode}");
                    return null;
                }
                var content = await response.Content.ReadAsStringAsync();
                var versionInfo = JsonConvert.DeserializeObject<VersionInfo>(content);
                if (versionInfo == null)
                {
                    _logger.LogWarning("Failed to deserialize version info");
                    return null;
                }
                var currentVersion = GetCurrentVersion();
                // Only a strictly greater server version is returned. Equal or older versions, and
                // comparisons that fail and yield 0, all return null.
                if (CompareVersions(versionInfo.Version, currentVersion) > 0)
                {
                    _logger.LogInformation("New version available: {VersionInfoVersion} (current: {CurrentVersion})", versionInfo.Version, currentVersion);
                    return versionInfo;
                }
                _logger.LogInformation("No updates available. Current version: {CurrentVersion}", currentVersion);
                return null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error checking for updates");
                return null;
            }
        }
        /// <summary>
        /// Скачивает APK файл обновления
        /// </summary>
        public async Task<string?> DownloadApkAsync(VersionInfo versionInfo, Action<int>? progress = null)
        {
            try
            {
                // The null-conditional also catches a null versionInfo argument and takes it to
                // the same early return.
                if (string.IsNullOrWhiteSpace(versionInfo?.DownloadUrl))
                {
                    _logger.LogError("Download URL is empty");
                    return null;
                }
                var updateFolder = GetUpdateFolder();
                _fileWorker.DirectoryCreate(updateFolder);
                var apkPath = Path.Combine(updateFolder, ApkFileName);
                var versionPath = Path.Combine(updateFolder, VersionFileName);
                // Удаляем старые файлы, если существуют
                if (File.Exists(apkPath))
                {
                    File.Delete(apkPath);
                }
                // Removing version.json before downloading means an interrupted download leaves no
                // version.json. GetDownloadedUpdateAsync then does not offer a half-written APK.
                if (File.Exists(versionPath))
                {
                    File.Delete(versionPath);
                }
                _logger.LogInformation($"Downloading APK from {versionInfo.DownloadUrl}");
                using var client = _httpClientFactory.CreateClient();
                client.Timeout = TimeSpan.FromMinutes(10); // Увеличиваем таймаут для больших файлов
                // ResponseHeadersRead returns once the headers arrive, so the body is streamed to
                // disk instead of being buffered in memory.
                using var response = await client.GetAsync(versionInfo.DownloadUrl, HttpCompletionOption.ResponseHeadersRead);
                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogError($"Failed to download APK: {response.StatusCode}");
                    return null;
                }
                // Without a Content-Length header this is 0, and no progress is reported during
                // the download.
                var totalBytes = response.Content.Headers.ContentLength ?? 0;
                var downloadedBytes = 0L;
                await using var contentStream = await response.Content.ReadAsStreamAsync();
                await using var fileStream = new FileStream(apkPath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true);
                var buffer = new byte[32768]; // 32KB buffer
                int bytesRead;
                while ((bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await fileStream.WriteAsync(buffer, 0, bytesRead);
                    downloadedBytes += bytesRead;
                    if (totalBytes > 0)
                    {
                        // The multiplication is done in long, so large files do not overflow. For
                        // example, 16384 of 65536 bytes gives 1638400 / 65536 = 25.
                        var progressPercent = (int)((downloadedBytes * 100) / totalBytes);
                        progress?.Invoke(progressPercent);
                    }
                }
                  // Сохраняем информацию о версии
                  var versionJson = JsonConvert.SerializeObject(versionInfo);
                // version.json is written only after the copy loop has finished, which marks the
                // APK as complete.
                await File.WriteAllTextAsync(versionPath, versionJson);
                _logger.LogInformation($"APK downloaded successfully: {apkPath}");
                return apkPath;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error downloading APK");
                return null;
            }
        }
        /// <summary>
        /// Проверяет, скачана ли новая версия
        /// </summary>
        public async Task<string?> GetDownloadedUpdateAsync()
        {
            try
            {
                var updateFolder = GetUpdateFolder();
                var apkPath = Path.Combine(updateFolder, ApkFileName);
                var versionPath = Path.Combine(updateFolder, VersionFileName);
                // Both files are required; an APK without its version record is ignored.
                if (!File.Exists(apkPath) || !File.Exists(versionPath))
                {
                    return null;
                }
                var versionJson = await File.ReadAllTextAsync(versionPath);
                var versionInfo = JsonConvert.DeserializeObject<VersionInfo>(versionJson);
                if (versionInfo == null)
                {
                    _logger.LogWarning("Failed to deserialize downloaded version info");
                    return null;
                }
                  // Проверяем, что скачанная версия новее текущей
                  var currentVersion = GetCurrentVersion();
                // If version 1.2.0 is installed and the download is "1.2", the comparison gives 0,
                // so the download counts as stale and is removed.
                if (CompareVersions(versionInfo.Version, currentVersion) > 0)
                {
                    _logger.LogInformation($"Downloaded update found: {versionInfo.Version} (current: {currentVersion})");
                    return apkPath;
                }
                else
                {
                    // Удаляем устаревший файл
                    _logger.LogInformation("Downloaded version is not newer than current, deleting");
                    // This deletes the whole Updates folder, which includes both the APK and
                    // version.json.
                    DeleteDownloadedApk();
                    return null;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error checking downloaded update");
                return null;
            }
        }
        /// <summary>
        /// Устанавливает APK с помощью системного установщика Android
        /// </summary>
        public void InstallApk(string apkPath)
        {
            try
            {
                if (!File.Exists(apkPath))
                {
                    _logger.LogError($"APK file not found: {apkPath}");
                    return;
                }
                var context = Android.App.Application.Context;
                var intent = new Intent(Intent.ActionView);
                // NewTask is required because the activity is started from the Application context
                // rather than from an Activity.
                intent.SetFlags(ActivityFlags.NewTask);
                // Для Android 7.0+ нужно использовать FileProvider
                if ((int)Build.VERSION.SdkInt >= 24)
                {
                    var file = new Java.IO.File(apkPath);
                    var uri = FileProvider.GetUriForFile(
                        context!,
                        $"{context!.PackageName}.fileprovider",
                        file);
                    intent.SetDataAndType(uri, "application/vnd.android.package-archive");
                    // The flag grants the installer read access to the content URI.
                    intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                }
                else
                {
                    var uri = Android.Net.Uri.FromFile(new Java.IO.File(apkPath));
                    intent.SetDataAndType(uri, "application/vnd.android.package-archive");
                }
                _logger.LogInformation($"Starting APK installation: {apkPath}");
                context!.StartActivity(intent);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error installing APK");
            }
        }
        /// <summary>
        /// Удаляет скачанный APK файл
        /// </summary>
        public void DeleteDownloadedApk()
        {
            try
            {
                var updateFolder = GetUpdateFolder();
                if (Directory.Exists(updateFolder))
                {
                    // Deleting recursively removes both files at once. GetUpdateFolder recreates
                    // the empty folder on its next call.
                    Directory.Delete(updateFolder, true);
                    _logger.LogInformation("Downloaded APK deleted");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error deleting downloaded APK");
            }
        }
        /// <summary>
        /// Сравнивает версии
        /// </summary>
        /// <returns>1 если version1 > version2, -1 если version1 &lt; version2, 0 если равны</returns>
        public int CompareVersions(string version1, string version2)
        {
            try
            {
                // Comparing "1.10" with "1.9" gives parts [1,10] and [1,9], so the result is 1.
                // Missing parts count as 0, so "1.2" and "1.2.0" are equal. A non-numeric part
                // such as "2-beta", or a null version, throws and lands in the catch, which
                // returns 0; callers read that as "not newer".
                var v1Parts = version1.Split('.').Select(int.Parse).ToArray();
                var v2Parts = version2.Split('.').Select(int.Parse).ToArray();
                 var maxLength = Math.Max(v1Parts.Length, v2Parts.Length);
                for (int i = 0; i < maxLength; i++)
                {
                    var v1 = i < v1Parts.Length ? v1Parts[i] : 0;
                    var v2 = i < v2Parts.Length ? v2Parts[i] : 0;
                    if (v1 > v2)
                        return 1;
                    if (v1 < v2)
                        return -1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Error comparing versions: {version1} vs {version2}");
                return 0;
            }
        }
        private string GetUpdateFolder()
        {
            // GetValdazoPath creates the folder if it is missing, so the returned path always
            // exists.
            return FileWorker.GetValdazoPath(UpdateFolderName);
        }
    }
}
