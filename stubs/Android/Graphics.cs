// Stand-in for the Android.Graphics and ExifInterface members of Mono.Android and AndroidX that the
// app calls; decoding, encoding, crop, scale, rotation and EXIF are handed on to SkiaSharp.
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap : IDisposable
    {
        internal Bitmap(SKBitmap bitmap) => Native = bitmap;

        internal SKBitmap Native { get; private set; }

        public int Width => Native.Width;
        public int Height => Native.Height;

        public sealed class CompressFormat
        {
            CompressFormat(SKEncodedImageFormat format) => Format = format;
            internal SKEncodedImageFormat Format { get; }
            /// <summary>
            /// Only Jpeg is offered; Android's CompressFormat also has Png and the Webp formats.
            /// </summary>
            public static CompressFormat Jpeg { get; } = new(SKEncodedImageFormat.Jpeg);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            new(src.Native.Resize(new SKImageInfo(dstWidth, dstHeight),
                filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest)));

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
        {
            var result = new SKBitmap(width, height);
            source.Native.ExtractSubset(result, SKRectI.Create(x, y, width, height));
            return new Bitmap(result.Copy());
        }

        /// <summary>
        /// Draws the region through the matrix into a bitmap just big enough for it.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var bounds = m.Native.MapRect(SKRect.Create(width, height));
            var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
            using var canvas = new SKCanvas(result);
            canvas.Translate(-bounds.Left, -bounds.Top);
            canvas.Concat(m.Native);
            using var image = SKImage.FromBitmap(source.Native);
            canvas.DrawImage(image, SKRect.Create(x, y, width, height), SKRect.Create(width, height),
                new SKSamplingOptions(filter ? SKFilterMode.Linear : SKFilterMode.Nearest));
            return new Bitmap(result);
        }

        public async Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream)
        {
            using var data = Native.Encode(format.Format, quality);
            if (data == null) return false;
            await stream.WriteAsync(data.ToArray());
            return true;
        }

        public void Recycle() => Native.Dispose();

        public void Dispose() => Native.Dispose();
    }

    public static class BitmapFactory
    {
        public static Task<Bitmap?> DecodeFileAsync(string pathName) =>
            Task.Run(() => Wrap(SKBitmap.Decode(pathName)));

        public static Task<Bitmap?> DecodeByteArrayAsync(byte[] data, int offset, int length) =>
            Task.Run(() => Wrap(SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length))));

        static Bitmap? Wrap(SKBitmap? bitmap) => bitmap == null ? null : new Bitmap(bitmap);
    }

    public class Matrix
    {
        internal SKMatrix Native { get; private set; } = SKMatrix.Identity;

        public bool PostRotate(float degrees)
        {
            Native = Native.PostConcat(SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }

        public bool PostScale(float sx, float sy)
        {
            Native = Native.PostConcat(SKMatrix.CreateScale(sx, sy));
            return true;
        }
    }
}

namespace Android.Media
{
    public enum MediaActionSoundType
    {
        ShutterClick = 0
    }

    /// <summary>
    /// With no speaker here, each sound played is counted in Device.
    /// </summary>
    public class MediaActionSound
    {
        readonly HashSet<MediaActionSoundType> _loaded = new();

        public void Load(MediaActionSoundType soundName) => _loaded.Add(soundName);

        public void Play(MediaActionSoundType soundName)
        {
            if (!_loaded.Contains(soundName)) Load(soundName);
            Interlocked.Increment(ref Android.Device.SoundsPlayed);
        }
    }

    public class ExifInterface : IDisposable
    {
        public const string TagOrientation = "Orientation";

        readonly SKEncodedOrigin _origin;

        /// <summary>
        /// Reads the stream from its current position; it is left open.
        /// </summary>
        public ExifInterface(Stream stream)
        {
            using var copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            using var codec = SKCodec.Create(copy) ?? throw new IOException("Not an image");
            // SkiaSharp gives TopLeft (1) for a picture that has no EXIF orientation, so
            // GetAttribute then returns "1", where Android's ExifInterface returns null for an
            // absent tag.
            _origin = codec.EncodedOrigin;
        }

        /// <summary>
        /// The orientation is the EXIF number (1 is normal); any other tag is not held.
        /// </summary>
        public string? GetAttribute(string tag) => tag == TagOrientation ? ((int)_origin).ToString() : null;

        public void Dispose()
        {
        }
    }
}

namespace AndroidX.ExifInterface.Media
{
    public class ExifInterface : Android.Media.ExifInterface
    {
        public new const string TagOrientation = Android.Media.ExifInterface.TagOrientation;

        public ExifInterface(Stream stream) : base(stream)
        {
        }
    }
}
