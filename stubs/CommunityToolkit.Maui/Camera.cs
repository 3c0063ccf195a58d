// Stand-in for the CommunityToolkit.Maui.Camera package: a camera view with torch and flash that,
// with no camera here, captures a 4:3 JPEG picture that it draws.
using Microsoft.Maui.Controls;
using SkiaSharp;

namespace CommunityToolkit.Maui.Core
{
    public enum CameraFlashMode
    {
        Off,
        On,
        Auto
    }
}

namespace CommunityToolkit.Maui.Views
{
    using CommunityToolkit.Maui.Core;

    public class CameraView : View
    {
        public static readonly BindableProperty IsTorchOnProperty =
            BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(CameraView), false);

        public static readonly BindableProperty CameraFlashModeProperty =
            BindableProperty.Create(nameof(CameraFlashMode), typeof(CameraFlashMode), typeof(CameraView), CameraFlashMode.Off);

        int _shots;

        public bool IsTorchOn
        {
            get => (bool)GetValue(IsTorchOnProperty);
            set => SetValue(IsTorchOnProperty, value);
        }

        public CameraFlashMode CameraFlashMode
        {
            get => (CameraFlashMode)GetValue(CameraFlashModeProperty);
            set => SetValue(CameraFlashModeProperty, value);
        }

        /// <summary>
        /// Each shot differs: its number is drawn into the picture, lighter when the flash is on.
        /// </summary>
        public Task<Stream> CaptureImage(CancellationToken token)
        {
            var shot = Interlocked.Increment(ref _shots);
            // A flash set to Auto never lights the picture here, while the real camera decides
            // from the light of the scene.
            var lit = IsTorchOn || CameraFlashMode == CameraFlashMode.On;
            return Task.Run<Stream>(() =>
            {
                using var bitmap = new SKBitmap(1600, 1200);
                using (var canvas = new SKCanvas(bitmap))
                {
                    canvas.Clear(lit ? SKColors.LightSkyBlue : SKColors.SteelBlue);
                    using var paint = new SKPaint { Color = SKColors.DarkSlateGray, IsAntialias = true };
                    canvas.DrawRect(200, 700, 1200, 300, paint);
                    paint.Color = SKColors.Black;
                    canvas.DrawCircle(450, 1000, 110, paint);
                    canvas.DrawCircle(1150, 1000, 110, paint);
                    paint.Color = SKColors.White;
                    for (var i = 0; i < shot % 16 + 1; i++)
                        canvas.DrawRect(80 + i * 90, 80, 60, 60, paint);
                }
                token.ThrowIfCancellationRequested();
                var stream = new MemoryStream();
                bitmap.Encode(stream, SKEncodedImageFormat.Jpeg, 90);
                stream.Position = 0;
                return stream;
            }, token);
        }
    }
}
