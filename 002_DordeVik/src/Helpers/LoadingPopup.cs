/*
 * Shows a modal popup that cannot be closed by tapping outside, holding a message with either a
 * spinner or a progress bar with a percent label. The constructor's showProgress flag picks which
 * one is visible at first, and the first UpdateProgress call switches a spinner popup over to the
 * bar. Updates may come from any thread because each one is posted to the main thread before it
 * touches the controls.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace DordeVik.Helpers
{
    public class LoadingPopup : Popup
    {
        private readonly Label _messageLabel;
        private readonly Label _progressLabel;
        private readonly ProgressBar _progressBar;
        private readonly ActivityIndicator _activityIndicator;

        public LoadingPopup(string message, bool showProgress = false)
        {
            // The popup stays open until code closes it, so a long operation cannot lose its
            // indicator to a stray tap.
            CanBeDismissedByTappingOutsideOfPopup = false;

            _activityIndicator = new ActivityIndicator
            {
                IsRunning = true,
                Color = Colors.Blue,
                HeightRequest = 40,
                WidthRequest = 40,
                IsVisible = !showProgress // Индикатор виден, если не показываем прогресс
            };

            _progressBar = new ProgressBar
            {
                Progress = 0,
                HeightRequest = 4,
                ProgressColor = Colors.Blue,
                IsVisible = showProgress // Полоска прогресса видна, если showProgress = true
            };

            _progressLabel = new Label
            {
                Text = "0%",
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Colors.Gray,
                FontSize = 12,
                IsVisible = showProgress // Процент виден, если showProgress = true
            };

            _messageLabel = new Label
            {
                Text = message,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Colors.Black
            };

            // The order in the stack puts the spinner or bar above the message and the percent
            // below it.
            var layout = new VerticalStackLayout
            {
                Spacing = 10,
                Children = { _activityIndicator, _progressBar, _messageLabel, _progressLabel }
            };

            Content = new Border
            {
                BackgroundColor = Colors.White,
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 10 },
                Padding = 20,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = layout,
                MinimumWidthRequest = 200
            };
        }

        // Метод для обновления сообщения
        public void UpdateMessage(string message)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _messageLabel.Text = message;
            });
        }

        // Метод для обновления прогресса
        public void UpdateProgress(int progress)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Values outside 0–100 are clamped, then scaled to the bar's 0–1 range: 150 shows
                // a full bar and "100%", while 37 gives 0.37 and "37%".
                var safeProgress = Math.Clamp(progress, 0, 100);
                _progressBar.Progress = safeProgress / 100.0;
                _progressLabel.Text = $"{safeProgress}%";

                // показываем полоску и процент при первом вызове
                if (!_progressBar.IsVisible)
                {
                    // Only the first call in a spinner popup changes visibility; later calls find
                    // the bar already visible and just update the values.
                    _progressBar.IsVisible = true;
                    _progressLabel.IsVisible = true;
                    _activityIndicator.IsVisible = false; // скрываем спиннер в фазе прогресса
                }
            });
        }

        // Обновление сообщения и прогресса
        public void Update(string message, int progress)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Both calls go through one main-thread post, so the message and the progress
                // change together.
                UpdateMessage(message);
                UpdateProgress(progress);
            });
        }
    }
}
