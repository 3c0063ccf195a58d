/*
 * Saves camera photos into a report's per-field folder with a small thumbnail next to each, and
 * turns photo bytes into rotated, square-cropped or recompressed JPEGs. SavePhoto reads the
 * field's JSON list of file names, writes the image, appends its name and saves the field back
 * through the reports factory. The byte-array methods decode with BitmapFactory, transform the
 * bitmap, recycle it and return the JPEG bytes, or null when decoding fails. The static Random and
 * Hash set are shared by every SavePhoto call when a unique file-name suffix is chosen.
 */
using Android.Graphics;
using DordeVik.Interfaces;
using CaltaLix.Interfaces;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using CaltaLix.Tools;

namespace DordeVik.Components.Photo;

public static class PhotoHelper
{
    /// <summary>
    /// JPEG quality (0–100) used by the crop and compress methods; Rotate uses 100 and thumbnails
    /// use 10.
    /// </summary>
    private const int Quality = 40;
    
    

    /// <summary>
    /// Saves the photo, writes a thumbnail and adds the file name to the field's JSON list. Any
    /// exception reaches the caller, which tells the user.
    /// </summary>
    public static async Task SavePhoto(ReportModel report, FieldModel field, byte[] photo)
    {
        var reportsFactory = App.GetService<IReportsFactory>();
        var pro = new Profiler(false);
        var fileWorker = App.GetService<IFileWorker>();

        // Working copy of the file names already stored for this field; the new name is added to
        // it and written back at the end.
        var fieldData = field.GetFromJson().ToList();

        // Random.Next() is non-negative and X2 pads to at least two hex digits, so 255 gives "_FF"
        // and 4096 gives "_1000".
        var currentHash = $"_{Random.Next():X2}";
        // The "s" date format holds dashes and colons; both become underscores here, including any
        // that appear in FieldId.
        var photoFilename = $"{field.FieldId}_{DateTime.Now:s}{currentHash}.jpg".Replace("-", "_").Replace(":", "_");
        var dir = Path.Combine(fileWorker.GetReportPhotosFolder(report.UniqueId),
                               $"{field.FieldId}/");
        fileWorker.DirectoryCreate(dir);

        // An empty .nomedia file is the Android marker that keeps the media scanner from indexing
        // this folder.
        var noMedia = Path.Combine(dir, ".nomedia");
        if (!fileWorker.FileExists(noMedia))
        {
            await fileWorker.SaveTextAsync(noMedia, "");
        }

        var dest = Path.Combine(dir, photoFilename);

        pro.FromLastTimeMs("---------------------- prepare");

        // On a clash a new suffix is appended after the first one, for example "..._A3.jpg"
        // becoming "..._A3_1F2.jpg", and the loop retries until neither the file nor the set has
        // it.
        if (fileWorker.FileExists(dest) || Hash.Contains(currentHash))
        {
            var destWithoutExtension = dest.Replace(".jpg", "");
            do
            {
                currentHash = $"_{Random.Next():X2}";
            }
            while (fileWorker.FileExists($"{destWithoutExtension}{currentHash}.jpg") ||
                   Hash.Contains(currentHash));

            dest = destWithoutExtension + currentHash + ".jpg";
        }
        
        pro.FromLastTimeMs("---------------------- hash");

        await fileWorker.WriteAllBytes(dest, photo);
        
        // Only the bare file name is stored, so readers must rebuild the path from the report and
        // field folder.
        fieldData.Add(Path.GetFileName(dest));

        // The thumbnail is decoded from the written file; if decoding fails, the thumbnail file is
        // still created, empty.
        var bmp = await BitmapFactory.DecodeFileAsync(dest);
        var iconPath = dest.Replace(".jpg", "_ico.jpg");
        await using var fs = File.Create(iconPath);
        if (bmp != null)
        {
            // Width is fixed at 200 and height follows the aspect ratio: a 4000×3000 photo gives
            // ratio 1.333 and a 200×150 thumbnail.
            var ratio = (double)bmp.Width / bmp.Height;
            var original = bmp;
            bmp = Bitmap.CreateScaledBitmap(bmp, 200, (int)(200d / ratio), false);
            // CreateScaledBitmap can hand back the same bitmap when no scaling is needed, so the
            // source is recycled only when a new one was made.
            if (bmp != original)
                original.Recycle();
            if (bmp != null)
            {
                await bmp.CompressAsync(Bitmap.CompressFormat.Jpeg!,
                                        10,
                                        fs);

                bmp.Recycle();
            }
        }

        await fs.DisposeAsync();

        // The field is updated only after both files are written, so an exception earlier leaves
        // its list unchanged.
        field.SetByJson(fieldData);
        await reportsFactory.SaveReportFieldAsync(report, field);
        pro.FromLastTimeMs("---------------------- SaveReportFieldAsync");
    }

    public static int GetPhotoCount(FieldModel field)
    {
        // Counts the file names in the field's JSON list, one per saved photo.
        return field.GetFromJson().Count();
    }

    /// <summary>
    /// Turns the picture upright as its EXIF orientation says: 3 and 4 by half a turn, 5 and 6 by
    /// a quarter turn clockwise, 7 and 8 anticlockwise; 2, 4, 5 and 7 are also mirrored.
    /// </summary>
    public static async Task<byte[]?> Rotate(byte[] bytes, string orientation)
    {
        using var bmpImage = await BitmapFactory.DecodeByteArrayAsync(bytes, 0, bytes.Length);
        if (bmpImage == null)
        {
            return null;
        }

        var mtx = new Matrix();
        // The rotation is applied first and the mirror after it, so orientation 5 turns a quarter
        // turn and then flips horizontally.
        mtx.PostRotate(orientation switch { "3" or "4" => 180, "5" or "6" => 90, "7" or "8" => 270, _ => 0 });
        if (orientation is "2" or "4" or "5" or "7")
            mtx.PostScale(-1, 1);
        
        // Rotating Bitmap
        var correctedBitmap = Bitmap.CreateBitmap(bmpImage, 0, 0, bmpImage.Width, bmpImage.Height, mtx, true);
        bmpImage.Recycle();
        
        var ms = new MemoryStream();
        await correctedBitmap.CompressAsync(Bitmap.CompressFormat.Jpeg!, 100, ms);
        correctedBitmap.Recycle();
        ms.Seek(0, SeekOrigin.Begin);
        var result = new byte[ms.Length];
        await ms.ReadAsync(result);
        await ms.DisposeAsync();
        return result;
    }
    

    /// <summary>
    /// Crops to a centred square: 3000×4000 gives side 3000, startWidth 0 and startHeight 500, so
    /// 500 rows are cut from top and bottom.
    /// </summary>
    public static async Task<byte[]?> CropAndCompressImageAsync(byte[] bytes)
    {
        var bmpImage = await BitmapFactory.DecodeByteArrayAsync(bytes, 0, bytes.Length);
        if (bmpImage == null)
        {
            return null;
        }

        var height = bmpImage.Height;
        var width = bmpImage.Width;
        
        // Images whose sides differ by under 10 pixels count as square and are only recompressed;
        // that path recycles bmpImage too.
        if (Math.Abs(height - width) < 10)
        {
            return await CompressImageAsync(bmpImage);
        }
        
        var newLength = Math.Min(width, height);
        
        var startWidth = (width - newLength) / 2;
        var startHeight = (height - newLength) / 2;
        
        var squareBitmap = Bitmap.CreateBitmap(bmpImage, startWidth, startHeight, newLength, newLength);
        bmpImage.Recycle();
        
        // Save the result to a MemoryStream, and delete the intermediates.
        var resultStream = new MemoryStream();
        await squareBitmap.CompressAsync(Bitmap.CompressFormat.Jpeg!, Quality, resultStream);
        squareBitmap.Recycle();
        
        resultStream.Seek(0, SeekOrigin.Begin);
        var croppedResult = new byte[resultStream.Length];
        await resultStream.ReadAsync(croppedResult);
        await resultStream.DisposeAsync();
        
        return croppedResult;
        
    }

    public static async Task<byte[]?> CompressImageAsync(byte[] bytes)
    {
        return await CompressImageAsync(await BitmapFactory.DecodeByteArrayAsync(bytes, 0, bytes.Length));
    }

    /// <summary>
    /// Takes ownership of the bitmap: it is recycled after compressing, so callers must not use it
    /// afterwards.
    /// </summary>
    public static async Task<byte[]?> CompressImageAsync(Bitmap? bmpImage)
    {
        if (bmpImage == null)
        {
            return null;
        }
        // Save the result to a MemoryStream, and delete the intermediates.
        var ms = new MemoryStream();
        await bmpImage.CompressAsync(Bitmap.CompressFormat.Jpeg!, Quality, ms);
        bmpImage.Recycle();
        ms.Seek(0, SeekOrigin.Begin);
        var result = new byte[ms.Length];
        await ms.ReadAsync(result);
        
        await ms.DisposeAsync();
        return result;
    }

    static readonly Random Random = new();
    static readonly HashSet<string> Hash = new();

}
