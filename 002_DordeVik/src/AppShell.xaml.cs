/*
 * Root navigation shell. It hides the tab bar, registers absolute routes for the login and
 * registration pages, and on its first Loaded event starts a background update check and
 * initializes CarsService. The update path waits briefly and asks IUpdateService for server
 * version info. If a version comes back, it shows a dialog, downloads the APK with a progress
 * indicator and hands the file to the service for installation. Errors at each stage are logged
 * and, during download, also shown to the user.
 */
using DordeVik.Data;
using DordeVik.Helpers;
using DordeVik.Interfaces;
using DordeVik.Services;
using DordeVik.Views;
using DordeVik.Views.Login;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using System;
using System.Threading.Tasks;

namespace DordeVik
{
    public partial class AppShell : Shell
    {
        private readonly ILogger<AppShell> _logger;
        private readonly CarsService _carsService;
        
        public AppShell(LoggingService loggingService, CarsService carsService)
        {
			_carsService = carsService;
            // The logger is created inside the try, so it can still be null in the catch; that is
            // why the catch uses a null-conditional call.
            try
            {
                _logger = loggingService.CreateLogger<AppShell>();
                InitializeComponent();
                //обязательно
                Shell.SetTabBarIsVisible(this, false);
                
                Routing.RegisterRoute("//LoginPage", typeof(LoginPage));
                
                Routing.RegisterRoute("//RegistrationPage", typeof(RegistrationPage));
                
                // Подписываемся на событие Loaded для проверки обновлений
                this.Loaded += OnShellLoaded;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "AppShell constructor error");
                // Rethrown so that resolving AppShell from the container fails instead of yielding
                // a half-built shell.
                throw;
            }
        }
        
        private void OnShellLoaded(object sender, EventArgs e)
        {
            try
            {
                // Отписываем событие, чтобы оно сработало только один раз
                this.Loaded -= OnShellLoaded;
                
                // Проверяем обновления в фоне
                _ = CheckForUpdatesAsync();
                // Runs immediately, without waiting for the update check, whose task is discarded.
                // That check catches its own errors, so this catch only covers the unsubscribe and
                // Init.
                _carsService.Init();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error during CheckForUpdatesAsync");
            }
        }
        
        /// <summary>
        /// Any failure, including a missing service, ends the check silently apart from a log
        /// entry. A null result from the server means there is nothing to show.
        /// </summary>
        private async Task CheckForUpdatesAsync()
        {
            // Небольшая задержка, чтобы Shell успел полностью загрузиться
            await Task.Delay(1000);
            
            try
            {
                var updateService = App.GetService<IUpdateService>();
                if (updateService == null)
                    return;

                // Проверяем через сервер
                var serverVersionInfo = await updateService.CheckForUpdatesAsync();
                if (serverVersionInfo != null)
                {
                    await ShowUpdateDialogAsync(null, updateService, false, serverVersionInfo);
                    return;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Update check error");
            }
        }
        
        /// <summary>
        /// Builds the dialog only from versionInfo; when it is null the method returns without
        /// showing anything. Release notes are appended only when they are not blank.
        /// </summary>
        private async Task ShowUpdateDialogAsync(string apkPath, IUpdateService updateService, 
            bool isDownloaded, Models.VersionInfo versionInfo = null)
        {
            try
            {
                var title = "Доступно обновление";
                var message = "";
                var acceptButton = "Установить";
                var cancelButton = "Позже";
                
                if (versionInfo != null)
                {
                    // Обновление с сервера
                    var currentVersion = updateService.GetCurrentVersion();
                    message = $"Доступна новая версия: {versionInfo.Version} (текущая: {currentVersion})\n\n";
                    
                    if (!string.IsNullOrWhiteSpace(versionInfo.ReleaseNotes))
                    {
                        message += $"Изменения:\n{versionInfo.ReleaseNotes}\n\n";
                    }
                    
                    acceptButton = "Скачать и установить";
                    
                    if (versionInfo.IsMandatory)
                    {
                        message += "\nЭто обязательное обновление!";
                        cancelButton = null; // Нельзя отменить обязательное обновление
                    }
                }
                else
                {
                    return;
                }
                
                bool accepted;
                // With two buttons, DisplayAlert returns true for the accept button. A mandatory
                // update shows a single-button alert that can only be acknowledged, so accepted is
                // forced to true and the download always follows.
                if (cancelButton != null)
                {
                    accepted = await Shell.Current.DisplayAlert(title, message, acceptButton, cancelButton);
                }
                else
                {
                    await Shell.Current.DisplayAlert(title, message, acceptButton);
                    accepted = true;
                }
                
                if (accepted)
                {
                    await DownloadAndInstallUpdateAsync(versionInfo, updateService);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Show update dialog error");
            }
        }
        
        /// <summary>
        /// The loading overlay is shown and hidden through MainThread, and it is also hidden in the
        /// catch so a failed download does not leave it on screen.
        /// </summary>
        private async Task DownloadAndInstallUpdateAsync(Models.VersionInfo versionInfo, IUpdateService updateService)
        {
            try
            {
                // Показываем индикатор загрузки
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    UserDialogs.Instance.ShowLoading("Скачивание обновления...", true);
                    UserDialogs.Instance.UpdateLoadingProgress(0);
                });
                
                // Captured by the progress callback so repeated values do not redraw the overlay.
                // For example, with lastProgress at 5, a report of 5 is skipped, while 7 updates
                // the text and sets lastProgress to 7.
                int lastProgress = 0;
                var apkPath = await updateService.DownloadApkAsync(versionInfo, (progress) =>
                {
                    if (progress - lastProgress >= 1) // Обновляем только при изменении на 1% и больше
                    {
                        lastProgress = progress;
                        UserDialogs.Instance.UpdateLoading("Скачивание обновления...", progress);
                    }
                });
                
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    UserDialogs.Instance.HideLoading();
                });
                
                // A null or empty path is the service's signal that the download did not produce a
                // file; installation is skipped.
                if (string.IsNullOrEmpty(apkPath))
                {
                    await Shell.Current.DisplayAlert("Ошибка", "Не удалось скачать обновление. Проверьте подключение к интернету.", "OK");
                    return;
                }
                
                // Устанавливаем APK
                updateService.InstallApk(apkPath);
            }
            catch (Exception ex)
            {
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    UserDialogs.Instance.HideLoading();
                });
                _logger.LogError(ex, "Error downloading update");
                await Shell.Current.DisplayAlert("Ошибка", "Ошибка при скачивании обновления.", "OK");
            }
        }

		/// <summary>
		/// Goes to the absolute login route registered in the constructor, which replaces the
		/// current navigation stack.
		/// </summary>
		private async void OnMenuItemClicked(object sender, EventArgs e)
		{
			await Shell.Current.GoToAsync("//LoginPage");
		}
	}
}
