/*
 * Shows the photos attached to one report field as thumbnails, four to a row, and lets the user
 * add photos from the gallery or the camera page and view or delete existing ones. The field's
 * JSON list of file names is the shared state: DrawImages reads it to rebuild the rows, deletion
 * removes a name and saves the report, and gallery import adds photos through
 * PhotoHelper.SavePhoto. Every redraw also refreshes the caption with the photo count against the
 * field's maximum. The report's change event triggers a redraw on the main thread, and screenshot
 * fields hide the camera button and skip square cropping.
 */
#nullable disable

using DordeVik.Helpers;
using DordeVik.Interfaces;
using Microsoft.Maui.Controls.Xaml;
using CaltaLix.Models.Field;
using CaltaLix.Models.Field.FieldsConstarains;
using CaltaLix.Models.Report;
using CaltaLix.Services;
using DordeVik.Views;
using Microsoft.Extensions.Logging;

namespace DordeVik.Components.Photo.PhotoInline;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PhotoInlineView : ContentView
{
    private readonly FieldModel _field;
    private readonly ReportModel _report;
    private readonly bool _isScreenshot;
    private readonly ILogger<PhotoInlineView> _logger;
    public PhotoInlineView(FieldModel field, ReportModel report)
    {
        _logger = App.GetService<DordeVik.Services.LoggingService>().CreateLogger<PhotoInlineView>();

        _field = field;
        _report = report;
        // Must run before Caption, AdditionalComment and the buttons are touched, because it
        // creates those named elements.
        InitializeComponent();
        // Temporary caption; DrawImages below calls UpdateCaption, which replaces it with the name
        // plus the count.
        Caption.Text = CaltaLix.Data.Lang.Names.GetName(field.FieldId);
        AdditionalComment.Text = FieldAdditionalComment.GetAdditionalComment(field);

        DrawImages();

        ButtonGalley.Clicked += ButtonGalley_OnClicked;
        ButtonTakePhoto.Clicked += ButtonTakePhoto_OnClicked;

        // The flag also decides whether gallery images are cropped to a square and is passed on to
        // CameraPage.
        _isScreenshot = PhotosConstrains.IsScreenshot(_field.FieldId);
        ButtonTakePhoto.IsVisible = !_isScreenshot;

        // This view subscribes to the report's change event and never unsubscribes, so the report
        // keeps a reference to it.
        _report.ReportChanged += OnReportChanged;
    }

    private void OnReportChanged(object? sender, EventArgs e)
    {
        // DrawImages rebuilds UI elements, so it is queued on the main thread whatever thread the
        // report raises its event on.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            DrawImages();
        });
    }

    private void UpdateCaption()
    {
        // For example, a field with 2 saved photos and a maximum of 5 shows its name followed by
        // "(2/5)".
        Caption.Text = CaltaLix.Data.Lang.Names.GetName(_field.FieldId) + " " +
                       $"({PhotoHelper.GetPhotoCount(_field)}/{PhotosConstrains.MaxPhotoCount(_field.FieldId)})";
    }

    private async Task  HandlePhotoLongPress(string filename, string path)
    {
        try
        {
            // The sheet offers view and delete; cancelling returns the cancel text, which matches
            // neither branch below, so nothing happens.
            var result = await Application.Current?.Windows[0].Page?.DisplayActionSheet(
                "Действия с фото",
                "Отмена",
                "Удалить",
                "Просмотр"
            );

            if (result == "Удалить")
            {
                await HandlePhotoDelete(filename, path);
            }
            else if (result == "Просмотр")
            {
                await HandlePhotoTap(filename, path);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error handling long press on photo");
        }
    }

    private async Task HandlePhotoTap(string filename, string path)
    {
        try
        {
            // path is the field's photo folder, so the full-size file is the listed name inside
            // it, not the thumbnail.
            var fullPath = Path.Combine(path, filename);
            // If the file is missing the tap does nothing and shows no message.
            if (File.Exists(fullPath))
            {
                await Launcher.OpenAsync(new OpenFileRequest
                {
                    File = new ReadOnlyFile(fullPath),
                    Title = "Просмотр фото"
                });
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error opening photo");
            await UserDialogs.Instance.AlertAsync("Не удалось открыть фото");
        }
    }

    private async Task  HandlePhotoDelete(string filename, string path)
    {
        try
        {
            // Declining leaves files, field and report untouched.
            var confirm = await UserDialogs.Instance.ConfirmAsync("Удалить это фото?", "Подтверждение", "Удалить", "Отмена");
            if (!confirm)
                return;

            _logger.LogInformation("Deleting photo: {Filename}", filename);
            var file = App.GetService<CaltaLix.Interfaces.IFileWorker>();
            
            var fullPath = Path.Combine(path, filename);
            // The thumbnail sits beside the photo with the same name plus "_ico", e.g. "p1.jpg"
            // becomes "p1_ico.jpg"; Replace changes every ".jpg" in the whole path.
            var iconPath = fullPath.Replace(".jpg", "_ico.jpg");

            // Удаляем иконку
            if (file.FileExists(iconPath))
            {
                file.FileDelete(iconPath);
                _logger.LogInformation("Deleted icon: {IconPath}", iconPath);
            }

            // Удаляем полноразмерное фото
            if (file.FileExists(fullPath))
            {
                file.FileDelete(fullPath);
                _logger.LogInformation("Deleted photo: {FilePath}", fullPath);
            }

            // Обновляем список фотографий в поле
            var existingImages = _field.GetFromJson().ToList();
            // Remove drops only the first matching name; if the name is absent the list is saved
            // unchanged.
            existingImages.Remove(filename);
            _field.SetByJson(existingImages);
            _logger.LogInformation("Photo removed from field. Remaining photos: {Count}", existingImages.Count);

            // Сохраняем отчет
            await App.GetService<IReportsFactory>().SaveReportAsync(_report);
            // After saving, the view redraws directly and then raises the report's change event,
            // which through OnReportChanged queues another redraw here and reaches any other
            // subscribers.
            _logger.LogInformation("Report saved after photo deletion");
            
            // Перерисовываем фотографии
            DrawImages();

            // Вызываем событие об обновлении
            _report.OnReportChanged();
        }
        catch (Exception ex)
        {
            // A failure stops the remaining steps, so files already deleted stay deleted even if
            // the field or report was not updated.
            _logger.LogError(ex, "Error deleting photo");
            await UserDialogs.Instance.AlertAsync($"Ошибка при удалении фото: {ex.Message}");
        }
    }

    private void DrawImages()
    {
        // Clearing first keeps repeated redraws from stacking duplicate rows.
        StackLayoutPhoto.Children.Clear();
        StackLayout? stackLayout = null;

        var fileWorker = App.GetService<CaltaLix.Interfaces.IFileWorker>();
        
        // Photos appear in the order their names are stored in the field.
        var images = _field.GetFromJson();
        
        int rowPosition = 0;
        
        // Runs before the loop so the count is refreshed even when the field has no photos.
        UpdateCaption();

        foreach (var filename in images)
        {
            var pathToPhotos = Path.Combine(fileWorker.GetReportPhotosFolder(_report.UniqueId), $"{_field.FieldId}/");

            // Screen width in device-independent units, split four ways and shrunk to 70%; e.g.
            // 1080 px at density 2.625 gives 411.4 / 4 * 0.7, about 72 per square thumbnail.
            var width = (DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density / 4) * 0.7;
            var grid = new Grid
            {
                WidthRequest = width,
                HeightRequest = width,
                Margin = new Thickness(2)
            };

            // Создаем изображение
            var image = new Image
            {
                Source = Path.Combine(pathToPhotos, filename.Replace(".jpg", "_ico.jpg")),
                Aspect = Aspect.AspectFill,
                WidthRequest = width,
                HeightRequest = width,
            };

            // Добавляем жест нажатия
            var tapGestureRecognizer = new TapGestureRecognizer();
            // A tap opens the full-size file, not the thumbnail shown in the grid.
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                await HandlePhotoTap(filename, pathToPhotos);
            };
            image.GestureRecognizers.Add(tapGestureRecognizer);

            // Добавляем жест долгого нажатия для удаления
            var pointerGestureRecognizer = new PointerGestureRecognizer();
            Timer? longPressTimer = null;
            bool isLongPress = false;
            
            // Each press starts a one-shot 500 ms timer; if it is still alive when it fires, the
            // action sheet opens.
            pointerGestureRecognizer.PointerPressed += (s, e) =>
            {
                isLongPress = false;
                // The timer callback runs off the UI thread, so the action sheet is queued on the
                // main thread.
                longPressTimer = new Timer(_ =>
                {
                    isLongPress = true;
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await HandlePhotoLongPress(filename, pathToPhotos);
                    });
                }, null, 500, Timeout.Infinite); // 500ms задержка для долгого нажатия
            };
            
            pointerGestureRecognizer.PointerReleased += (s, e) =>
            {
                // Releasing before 500 ms disposes the timer so the long-press action does not
                // fire.
                longPressTimer?.Dispose();
            };
            image.GestureRecognizers.Add(pointerGestureRecognizer);

            // Создаем кнопку удаления (крестик в правом верхнем углу)
            var deleteButton = new Button
            {
                Text = "✕",
                BackgroundColor = Color.FromArgb("#CC000000"),
                TextColor = Colors.White,
                FontSize = 16,
                WidthRequest = 30,
                HeightRequest = 30,
                CornerRadius = 15,
                Padding = 0,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 2, 2, 0)
            };

            // The corner button goes straight to the confirmed delete, the same path as the action
            // sheet's delete choice.
            deleteButton.Clicked += async (s, e) =>
            {
                await HandlePhotoDelete(filename, pathToPhotos);
            };

            grid.Add(image);
            grid.Add(deleteButton);

            // rowPosition counts the position within a row of four; position 0 starts a new
            // horizontal row and the next three are added to that same row.
            if (rowPosition == 0)
            {
                // Position 0 opens a new horizontal row; e.g. six photos give one row of four and
                // one row of two.
                stackLayout = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };

                StackLayoutPhoto.Children.Add(stackLayout);
                // The first thumbnail in a row leans left and the rest lean right, spreading them
                // across the row.
                grid.HorizontalOptions = LayoutOptions.StartAndExpand;
                stackLayout.Children.Add(grid);
            }
            else
            {
                grid.HorizontalOptions = LayoutOptions.EndAndExpand;
                stackLayout.Children.Add(grid);
            }

            rowPosition++;

            // After the fourth thumbnail the counter wraps so the next photo starts a new row.
            if (rowPosition == 4)
            {
                rowPosition = 0;
            }
        }
    }

    private async void ButtonGalley_OnClicked(object? sender, EventArgs e)
    {
        var photoPicker = App.GetService<PhotoPickerService>()!;
        var images = await photoPicker.GetImageStreamAsync();

        // A null result (nothing picked) returns before the loading indicator is shown.
        if (images == null)
        {
            return;
        }

        UserDialogs.Instance.ShowLoading(null, false);

        try
        {
            for (int i = 0; i < images.Count; i++)
            {
                // Checked before each image because every save raises the count; e.g. max 5, 3
                // saved and 4 picked: after two saves the count hits 5 at i = 2 and the alert
                // reports 2 not loaded.
                if (PhotoHelper.GetPhotoCount(_field) >= PhotosConstrains.MaxPhotoCount(_field.FieldId))
                {
                     await UserDialogs.Instance.AlertAsync("Загружено максимальное количество фотографий для данного пункта.\r\n" +
                                                                $"Фотографий не было загружено: {images.Count - i} шт.", "Ошибка");;
                     break;
                }
                var image = images[i];

                string orientation = "1"; // Default normal orientation

                // Пробуем получить ориентацию через EXIF
                try
                {
                    // The stream is read twice, once for EXIF and once for the bytes, so it is
                    // rewound before each read.
                    image.Seek(0, SeekOrigin.Begin);
                    var exif = new AndroidX.ExifInterface.Media.ExifInterface(image);
                    // A missing orientation tag is treated as "1", the normal orientation.
                    orientation = exif.GetAttribute(AndroidX.ExifInterface.Media.ExifInterface.TagOrientation) ?? "1";
                    exif.Dispose();

                    _logger.LogDebug("EXIF orientation: {Orientation}", orientation);
                }
                catch (Exception ex)
                {
                    _logger.LogDebug(ex, "EXIF error");
                }

                var photoSize = (int)image.Length;
                byte[] imgInBytes = new byte[photoSize];

                image.Seek(0, SeekOrigin.Begin);
                await image.ReadAsync(imgInBytes);


                image.Seek(0, SeekOrigin.Begin);

                // Загружаем и обрезаем фото перед сжатием (только для фоток, не для скриншотов)
                Android.Graphics.Bitmap bmpForCropping = await Android.Graphics.BitmapFactory
                    .DecodeByteArrayAsync(imgInBytes, 0, imgInBytes.Length);
                // Width over height; e.g. 4000x3000 gives 1.333 and is cropped, while 1000x1005
                // gives 0.995, within 0.01 of square, and is only compressed.
                var scale = (float)bmpForCropping.Width / bmpForCropping.Height;

                if (!_isScreenshot && Math.Abs(scale - 1f) > 0.01f)
                {
                    _logger.LogInformation("Cropping gallery image before scaling. Original size: {Width}x{Height}, scale: {Scale}",
                        bmpForCropping.Width, bmpForCropping.Height, scale);

                    // Обрезаем до квадратного размера (уменьшаем то, что выходит за пределы)
                    imgInBytes = await PhotoHelper.CropAndCompressImageAsync(imgInBytes);
                }
                else
                {
                    imgInBytes = await PhotoHelper.CompressImageAsync(imgInBytes);
                }

                // EXIF tag "1" is the normal orientation; Rotate turns and mirrors the picture as
                // any other value says.
                if (orientation != "1")
                {
                    // Rotation is applied after compression, to the already cropped or compressed
                    // bytes.
                    imgInBytes = await PhotoHelper.Rotate(imgInBytes, orientation);
                }

                await PhotoHelper.SavePhoto(_report, _field, imgInBytes);
                // This bitmap is only used to measure the aspect ratio; Recycle releases its
                // native pixel memory.
                bmpForCropping.Recycle();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error loading photos from gallery");
            await UserDialogs.Instance.AlertAsync("Обнаружена ошибка при загрузке фото из галереи.\r\n" + ex.Message);
        }
        finally
        {
            // Every picked stream is disposed, including those skipped after the limit break or an
            // exception.
            foreach (var image in images)
            {
                image.Dispose();
            }
        }

        // Runs after success or a caught error, so photos saved before a failure are shown and the
        // loading indicator is always hidden.
        DrawImages();
        UserDialogs.Instance.HideLoading();
    }

    private async void ButtonTakePhoto_OnClicked(object? sender, EventArgs e)
    {
        try
        {
            // The limit is checked before opening the camera, so a full field never reaches
            // CameraPage.
            if (PhotoHelper.GetPhotoCount(_field) >= PhotosConstrains.MaxPhotoCount(_field.FieldId))
            {
                await UserDialogs.Instance.AlertAsync("Сделано максимальное количество фото для данного пункта");
                return;
            }

            var cameraPage = new CameraPage(_report, _field, _isScreenshot);
            // CameraPage is pushed onto the main page's navigation stack, and the camera button is
            // hidden for screenshot fields.
            await Application.Current!.MainPage!.Navigation.PushAsync(cameraPage);
        }
        catch (Exception ex)
        {
            await UserDialogs.Instance.AlertAsync("Обнаружена ошибка при открытии камеры.\r\n" + ex.Message);
            _logger.LogError(ex, "Camera error");
        }
    }
}
