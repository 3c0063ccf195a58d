/*
 * Shows one photo file with pinch zooming and lets the user delete that file. The Started, Running
 * and Completed phases of a pinch share the scale and offset fields, keeping the image between 1x
 * and 10x and within its bounds. Deleting asks for confirmation, removes the file, raises
 * PhotoDeleted with its path and pops the page.
 */
namespace DordeVik.Components.Photo.PhotoInline;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ShowImagePage : ContentPage
{
    public event EventHandler<string> PhotoDeleted;

    private readonly string _photoPath;
    private double _currentScale = 1;
    private double _startScale = 1;
    private double _xOffset;
    private double _yOffset;

    public ShowImagePage(string path)
    {
        this.InitializeComponent();
        _photoPath = path;
        // If the file is missing, the image is left without a source and no exception is thrown.
        if (File.Exists(path))
        {
            PhotoImage.Source = ImageSource.FromFile(path);
        }
    }

    void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
    {

        if (e.Status == GestureStatus.Started)
        {
            // Store the current scale
            _startScale = _currentScale;
            // Anchoring at the top-left corner makes the translation math below measure from the
            // image's origin.
            PhotoImage.AnchorX = 0;
            PhotoImage.AnchorY = 0;
        }
        if (e.Status == GestureStatus.Running)
        {
            // Calculate the scale factor to be applied.
            _currentScale += (e.Scale - 1) * _startScale;
            // The scale is clamped to the range 1 to 10. For example, a start scale of 2 with
            // e.Scale 1.1 adds 0.2, giving 2.2.
            _currentScale = Math.Max(1, _currentScale);
            _currentScale = Math.Min(10, _currentScale);

            // Translate the view so that it is centred on the pinch origin
            var renderedX = (PhotoImage.X + _xOffset) / Width;
            var deltaX = Width / (PhotoImage.Width * _startScale);
            // ScaleOrigin is a proportion from 0 to 1, so the rendered position is converted to
            // that same proportion before the difference is rescaled.
            var originX = (e.ScaleOrigin.X - renderedX) * deltaX;
            var renderedY = (PhotoImage.Y + _yOffset) / Height;
            var deltaY = Height / (PhotoImage.Height * _startScale);
            var originY = (e.ScaleOrigin.Y - renderedY) * deltaY;

            double targetX = _xOffset - (originX * PhotoImage.Width) * (_currentScale - _startScale);
            double targetY = _yOffset - (originY * PhotoImage.Height) * (_currentScale - _startScale);
            // Clamping the translation between -Width*(scale-1) and 0 keeps the edges of the
            // scaled image from moving inside the view. At scale 3 and width 100, the allowed
            // range is -200 to 0.
            PhotoImage.TranslationX = Math.Clamp(targetX, -PhotoImage.Width * (_currentScale - 1), 0);
            PhotoImage.TranslationY = Math.Clamp(targetY, -PhotoImage.Height * (_currentScale - 1), 0);
            PhotoImage.Scale = _currentScale;
        }
        if (e.Status == GestureStatus.Completed)
        {
            // These saved offsets become the starting point for the next gesture's Running
            // calculations.
            _xOffset = PhotoImage.TranslationX;
            _yOffset = PhotoImage.TranslationY;
        }
    }

    private async void ButtonDeletePhoto_OnClicked(object sender, EventArgs e)
    {
        var action = await DisplayAlert("Удаление фото", "Вы уверены, что хотите удалить это фото?", "Да", "Нет");
        // If the user answers no or the file no longer exists, nothing happens.
        if (action && File.Exists(_photoPath))
        {
            // The event is raised only after the delete succeeds. Any exception from the delete,
            // the handlers or navigation is shown in an alert.
            try
            {
                File.Delete(_photoPath);
                PhotoDeleted?.Invoke(this, _photoPath);
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Ошибка", $"Не удалось удалить фото: {ex.Message}", "OK");
            }
        }
    }
}
