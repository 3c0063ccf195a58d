/*
 * A camera page that takes photos for one field of a report and stops once that field reaches its
 * photo limit. The flash state lives in _isFlashOn. A toggle sets both the torch and the capture
 * flash from it, and leaving the page clears it. A capture runs in this order: check the limit,
 * lock the button, capture with a timeout, copy the bytes, read the EXIF orientation, crop and
 * compress, rotate, save, then refresh the counter. When a save reaches the limit, the page shows
 * an alert and pops itself.
 */
using CommunityToolkit.Maui.Core;
using DordeVik.Components.Photo;
using DordeVik.Interfaces;
using DordeVik.Services;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using Microsoft.Extensions.Logging;

namespace DordeVik.Views;

public partial class CameraPage
{
    /// <summary>
    /// The report and field are passed unchanged to PhotoHelper.SavePhoto, and the field's FieldId
    /// selects the photo limit.
    /// </summary>
    private readonly ReportModel _report;
    private readonly FieldModel _field;
    private readonly bool _isScreenshot;
    /// <summary>
    /// Starts false, so the constructor's UpdateFlashButton paints the button transparent.
    /// </summary>
    private bool _isFlashOn;

    private readonly ILogger<CameraPage> _logger;
    private readonly ICameraSound _cameraSound;

    public CameraPage(ReportModel report, FieldModel field, bool isScreenshot = false)
    {
        InitializeComponent();
        // The logger and shutter sound are resolved through the App service locator, not injected.
        _logger = App.GetService<LoggingService>().CreateLogger<CameraPage>();
        _cameraSound = App.GetService<ICameraSound>();

        _report = report;
        _field = field;
        _isScreenshot = isScreenshot;
        
        // Set initial flash button state
        UpdateFlashButton();
        // Shows photos already saved for the field, so a field with 2 of 4 opens with the counter
        // at 2/4.
        UpdatePhotoCountLabel();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        try
        {
            _logger.LogDebug("CameraPage appearing");
            
            // Re-apply flash setting when page appears
            if (_isFlashOn)
            {
                // OnDisappearing clears _isFlashOn, so returning to the page leaves this branch
                // skipped and the torch off.
                CameraView.IsTorchOn = true;
                CameraView.CameraFlashMode = CameraFlashMode.On;
                _logger.LogDebug("Flash initialized to Torch mode");
            }
        }
        catch (Exception ex)
        {
            // Errors here are only logged at debug level and never shown to the user.
            _logger.LogDebug("Error on appearing: " + ex.Message);
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        try
        {
            _logger.LogDebug("CameraPage disappearing");
            
            // Turn off flash when leaving page
            if (_isFlashOn)
            {
                CameraView.IsTorchOn = false;
                CameraView.CameraFlashMode = CameraFlashMode.Off;
                // The flag is cleared too, so the torch is not switched back on after navigation.
                _isFlashOn = false;
            }
        }
        catch (Exception e)
        {
            _logger.LogDebug(e, "Error on disappearing");
        }
    }

    private void FlashButton_OnClicked(object? sender, EventArgs e)
    {
        try
        {
            _isFlashOn = !_isFlashOn;
            _logger.LogDebug("Toggling flash to: {IsFlashOn}", _isFlashOn);
            
            // Flash mode and torch follow the same flag, so the light seen while framing matches
            // the capture flash.
            CameraView.CameraFlashMode = _isFlashOn
                ? CameraFlashMode.On
                : CameraFlashMode.Off;
            CameraView.IsTorchOn = _isFlashOn;
            
            _logger.LogDebug("Flash mode set to: {CameraViewCameraFlashMode}, IsTorchOn: {CameraViewIsTorchOn}", CameraView.CameraFlashMode, CameraView.IsTorchOn);
            // Update button appearance
            UpdateFlashButton();
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Error toggling flash");
        }
    }

    private void UpdateFlashButton()
    {
        FlashButton.BackgroundColor = _isFlashOn ? Colors.Gold : Colors.Transparent;
    }

    private void UpdatePhotoCountLabel()
    {
        // Count and limit are read fresh on each call, so the label reflects the latest SavePhoto.
        var count = PhotoHelper.GetPhotoCount(_field);
        var maxCount = CaltaLix.Models.Field.FieldsConstarains.PhotosConstrains.MaxPhotoCount(_field.FieldId);
        PhotoCountLabel.Text = $"Фото: {count}/{maxCount}";
    }

    private async void CaptureButton_OnClicked(object? sender, EventArgs e)
    {
        try
        {
            _logger.LogDebug("CaptureButton clicked");
            
            var maxPhotoCount = CaltaLix.Models.Field.FieldsConstarains.PhotosConstrains.MaxPhotoCount(_field.FieldId);
            // With a limit of 3 and 3 photos saved, the user gets an alert and the method returns
            // before the camera is touched.
            if (PhotoHelper.GetPhotoCount(_field) >= maxPhotoCount)
            {
                await DisplayAlert("Ошибка", "Сделано максимальное количество фото для данного пункта", "ОК");
                return;
            }

            // Disable button while capturing
            CaptureButton.IsEnabled = false;
            // The disabled button blocks a second capture from starting while this one is awaited.
            CaptureButton.Text = "⏳";
            
            _logger.LogDebug("Starting image capture...");
            
            // Add timeout to avoid infinite waiting
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            // If the token fires after 10 seconds, the capture ends in the
            // OperationCanceledException handler below.
            var photoResult = await CameraView.CaptureImage(cts.Token);
            _logger.LogDebug("Image captured: {Captured}", photoResult != null);
            
            if (photoResult != null)
            {
                // Play shutter sound
                _cameraSound?.PlayShutterSound();
                
                // Disposes the camera stream when the block ends, after the EXIF read that reuses
                // it.
                await using var stream = photoResult;
                await using var ms = new MemoryStream();
                await stream.CopyToAsync(ms);
                var photoBytes = ms.ToArray();
                _logger.LogDebug("Photo bytes: {PhotoBytesLength}", photoBytes.Length);
                
                // Check EXIF orientation
                var orientation = "1";
                try
                {
                    // CopyToAsync left the position at the end, so the stream is rewound for
                    // ExifInterface; a stream that cannot seek throws here and orientation stays
                    // "1".
                    stream.Seek(0, SeekOrigin.Begin);
                    using var exif = new Android.Media.ExifInterface(stream);
                    // A missing tag falls back to "1", which skips rotation below.
                    orientation = exif.GetAttribute(Android.Media.ExifInterface.TagOrientation) ?? "1";
                    _logger.LogDebug("EXIF orientation: {Orientation}", orientation);
                }
                catch (Exception ex)
                {
                    _logger.LogDebug(ex, "EXIF error");
                }
                
                // First crop and compress, then rotate if needed
                photoBytes = await PhotoHelper.CropAndCompressImageAsync(photoBytes);
                // Rotation runs on the cropped, compressed bytes, so Rotate receives the smaller
                // image. Any orientation value other than "1" is turned as Rotate reads it.
                if (orientation != "1")
                {
                    photoBytes = await PhotoHelper.Rotate(photoBytes, orientation);
                }
                
                _logger.LogDebug("Saving photo...");
                await PhotoHelper.SavePhoto(_report, _field, photoBytes);
                _logger.LogDebug("Photo saved");
                
                UpdatePhotoCountLabel();
                
                // Check if we reached the limit
                var currentPhotoCount = PhotoHelper.GetPhotoCount(_field);
                // Checked after the save, so the alert reports the new count, such as 3/3.
                if (currentPhotoCount >= maxPhotoCount)
                {
                    await DisplayAlert("Готово", $"Сделано максимальное количество фото ({currentPhotoCount}/{maxPhotoCount})", "ОК");
                    
                    // Popping the page runs OnDisappearing, which turns the flash off.
                    await Navigation.PopAsync();
                }
            }
            else
            {
                await DisplayAlert("Ошибка", "Не удалось захватить изображение с камеры", "ОК");
            }
        }
        catch (OperationCanceledException)
        {
            // This handler sits before the general one so a timeout gets its own message.
            _logger.LogDebug("Image capture timeout");
            await DisplayAlert("Ошибка", "Превышено время ожидания захвата изображения", "ОК");
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex,"Capture error");
            await DisplayAlert("Ошибка", $"Не удалось сделать фото: {ex.Message}", "ОК");
        }
        finally
        {
            // Re-enable button
            CaptureButton.IsEnabled = true;
            CaptureButton.Text = "📷";
            _logger.LogDebug("CaptureButton enabled");
        }
    }

    private async void CancelButton_OnClicked(object? sender, EventArgs e)
    {
        // Leaves without saving anything; photos already saved stay stored.
        await Navigation.PopAsync();
    }
}
