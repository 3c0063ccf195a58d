/*
 * Shows alerts, confirmations and a single loading popup over whichever page is current, moving
 * every UI call onto the main thread. The loading popup lives in one static field that is read and
 * replaced only inside main-thread callbacks, so Show, Update and Hide take effect in the order
 * they were queued. The update and hide calls do nothing when no popup is shown.
 */
using CommunityToolkit.Maui.Views;

namespace DordeVik.Helpers
{
    /// <summary>
    /// Диалоги и индикатор загрузки поверх текущей страницы
    /// </summary>
    public static class DialogHelper
    {
        private static LoadingPopup? _loadingPopup;

        public static Task AlertAsync(string message, string title, string okText)
        {
            return MainThread.InvokeOnMainThreadAsync(() => GetCurrentPage().DisplayAlert(title, message, okText));
        }

        public static Task<bool> ConfirmAsync(string message, string title, string okText, string cancelText)
        {
            return MainThread.InvokeOnMainThreadAsync(() => GetCurrentPage().DisplayAlert(title, message, okText, cancelText));
        }

        /// <summary>
        /// A loading popup already shown is closed first, so only one is ever on screen.
        /// </summary>
        public static void ShowLoading(string title, bool showProgress)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                CloseLoading();
                _loadingPopup = new LoadingPopup(title, showProgress);
                GetCurrentPage().ShowPopup(_loadingPopup);
            });
        }

        public static void UpdateLoading(string message, int progress)
        {
            MainThread.BeginInvokeOnMainThread(() => _loadingPopup?.Update(message, progress));
        }

        public static void UpdateLoadingMessage(string message)
        {
            MainThread.BeginInvokeOnMainThread(() => _loadingPopup?.UpdateMessage(message));
        }

        public static void UpdateLoadingProgress(int progress)
        {
            MainThread.BeginInvokeOnMainThread(() => _loadingPopup?.UpdateProgress(progress));
        }

        public static void HideLoading()
        {
            MainThread.BeginInvokeOnMainThread(CloseLoading);
        }

        private static void CloseLoading()
        {
            // CloseAsync is not awaited, so the field is cleared and a new popup may be shown
            // while the old one is still closing.
            _loadingPopup?.CloseAsync();
            _loadingPopup = null;
        }

        private static Page GetCurrentPage()
        {
            // Prefers the Shell's current page, then the first window's page; with neither it
            // throws, which faults the task that the alert methods return.
            return Shell.Current?.CurrentPage
                   ?? Application.Current?.Windows.FirstOrDefault()?.Page
                   ?? throw new InvalidOperationException("No page is shown");
        }
    }
}
