/*
 * Gives callers one shared object for alerts, confirmations and a loading indicator, forwarding
 * every call to the static DialogHelper and filling in default captions where the caller passes
 * none.
 */
using System.Threading.Tasks;

namespace DordeVik.Helpers
{
    public class UserDialogs
    {
        private static UserDialogs? _instance;
        /// <summary>
        /// The first read creates and stores the object, and later reads return that same one.
        /// </summary>
        public static UserDialogs Instance => _instance ?? (_instance = new UserDialogs());

        public Task AlertAsync(string message, string? title = null, string? okText = null)
        {
            // A null title or button text is replaced by a fixed default caption, but an empty
            // string is passed on as is, because ?? only replaces null.
            return DialogHelper.AlertAsync(message, title ?? "Внимание", okText ?? "OK");
        }

        public Task<bool> ConfirmAsync(string message, string? title = null, string? okText = null, string? cancelText = null)
        {
            // The bool result is whatever DialogHelper's task resolves to.
            return DialogHelper.ConfirmAsync(message, title ?? "Подтверждение", okText ?? "OK", cancelText ?? "Отмена");
        }

        public void ShowLoading(string? title = null, bool showProgress = false)
        {
            DialogHelper.ShowLoading(title ?? "Загрузка...", showProgress);
        }

        public void UpdateLoading(string message, int progress)
        {
            Helpers.DialogHelper.UpdateLoading(message, progress);
        }

        public void UpdateLoadingMessage(string message)
        {
            DialogHelper.UpdateLoadingMessage(message);
        }

        public void UpdateLoadingProgress(int progress)
        {
            DialogHelper.UpdateLoadingProgress(progress);
        }

        public void HideLoading()
        {
            DialogHelper.HideLoading();
        }
    }
}
