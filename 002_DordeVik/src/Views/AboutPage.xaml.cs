/*
 * Code-behind for the main page: it shows the logged-in user's name, whether the server is
 * reachable and whether an app update is available, and it opens reports or starts an update. The
 * constructor resolves services and hooks the page, login and connection events. Appearing
 * re-subscribes the connection event. On the first appearance only, it sends a logged-out user to
 * the login page, checks file permissions and makes sure the reports folder exists. It then starts
 * a background loop that checks for updates and refreshes the server label. Disappearing cancels
 * that loop, and every view-model change made off the UI thread goes through
 * MainThread.BeginInvokeOnMainThread.
 */
using DordeVik.Helpers;
using DordeVik.ViewModels;
using CaltaLix.Interfaces;
using CaltaLix.Models.Report;
using DordeVik.Services;
using DordeVik.Views.Report;
using CaltaLix.Models.User;
using CaltaLix.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace DordeVik.Views;

public partial class AboutPage : ContentPage
{
    private readonly DordeVik.Interfaces.IServerExchange _serverExchange;
    private readonly DordeVik.Interfaces.IReportsFactory _reportsFactory;
    private readonly LoginStorage _loginStorage;
    private readonly DatabaseMigrationService _migrationService;
    private readonly DordeVik.Interfaces.IUpdateService _updateService;
    private readonly AboutViewModel _vm;
    /// <summary>
    /// Owned by the page: replaced on each StartPeriodicUpdateCheck, cancelled and disposed on
    /// Disappearing, and null while the page is hidden.
    /// </summary>
    private System.Threading.CancellationTokenSource? _updateCheckCancellation;
    /// <summary>
    /// Last update found by CheckForUpdatesAsync, or null when none. It is written from the
    /// background loop and read by the update button handler.
    /// </summary>
    private DordeVik.Models.VersionInfo? _availableUpdate;
    private readonly ILogger<AboutPage> _logger;

    public AboutPage(LoggingService loggingService, LoginStorage loginStorage, DatabaseMigrationService migrationService)
    {
        // These services come from the App container, while the login storage and migration
        // service arrive as constructor arguments.
        _serverExchange = App.GetService<DordeVik.Interfaces.IServerExchange>();
        _reportsFactory = App.GetService<DordeVik.Interfaces.IReportsFactory>();
        _loginStorage = loginStorage;
        _migrationService = migrationService;
        _updateService = App.GetService<DordeVik.Interfaces.IUpdateService>();
        
        InitializeComponent();
        _logger = loggingService.CreateLogger<AboutPage>();
        
        Appearing += AboutPage_Appearing;
        Disappearing += AboutPage_Disappearing;
        _vm = new AboutViewModel();
        BindingContext = _vm;
        
        // This subscription stays for the page's lifetime; Disappearing removes only the
        // connection handler.
        loginStorage.State.UserChanged += LoginState_UserChanged;
        _serverExchange.ConnectionStatusChanged += ServerExchange_ConnectionStatusChanged;
        
        // Fire-and-forget status refresh one second after construction. UpdateServerStatus posts
        // to the main thread, so it can be called from this thread-pool task.
        Task.Run(async () =>
        {
            await Task.Delay(1000);
            UpdateServerStatus();
        });
    }

    /// <summary>
    /// The bool argument is ignored; the label is always rebuilt from IsValidate.
    /// </summary>
    private void ServerExchange_ConnectionStatusChanged(object? sender, bool isConnected)
    {
        UpdateServerStatus();
    }

    private void UpdateServerStatus()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // IsValidate is read when the posted action runs, not when the update was requested.
            _vm.SyncStatus = _serverExchange.IsValidate ? "✓ Сервер найден" : "✗ Сервер не найден";
        });
    }

    private void AboutPage_Disappearing(object? sender, EventArgs e)
    {
        // Cancelling makes the loop's Task.Delay throw TaskCanceledException, which ends the loop.
        _updateCheckCancellation?.Cancel();
        _updateCheckCancellation?.Dispose();
        _updateCheckCancellation = null;
        // ConnectionStatusChanged is subscribed again on Appearing, so the label follows
        // connection events whenever the page is shown.
        _serverExchange.ConnectionStatusChanged -= ServerExchange_ConnectionStatusChanged;
    }

    private void LoginState_UserChanged(object? sender, UserModel? e)
    {
        // A null user leaves the previously shown name in place.
        if (e != null)
        {
            _vm.Login = e.FirstName + " " + e.LastName;
        }
    }
    
    /// <summary>
    /// Makes the startup block in AboutPage_Appearing run only on the first appearance.
    /// </summary>
    private bool _isStartup = true;
    
    private async void AboutPage_Appearing(object? sender, EventArgs e)
    {
        // Removing before adding keeps a single registration even if Appearing fires twice without
        // Disappearing in between.
        _serverExchange.ConnectionStatusChanged -= ServerExchange_ConnectionStatusChanged;
        _serverExchange.ConnectionStatusChanged += ServerExchange_ConnectionStatusChanged;
        if (_loginStorage.State.User != null)
        {
            _vm.Login = _loginStorage.State.User.FirstName + " " + _loginStorage.State.User.LastName;
        }

        if (_isStartup)
        {
            _isStartup = false;
            if (!_loginStorage.State.IsLogined)
            {
                // The redirect does not end this method; the permission and folder steps below
                // still run.
                await Shell.Current.GoToAsync("//LoginPage");
            }

            // Declared outside the try so the folder step can use it. If resolving it throws, it
            // stays null, and the second try catches the resulting exception and shows its own
            // alert.
            CaltaLix.Interfaces.IFileWorker? fileWorker = null;
            try
            {
                fileWorker = App.GetService<CaltaLix.Interfaces.IFileWorker>();
                _logger.LogDebug("Start check permissions");
                var checkPermissions = await fileWorker.CheckPermissions();
                _logger.LogDebug("Check permissions result: {CheckPermissions}", checkPermissions);
                // Denied permissions close the app and skip the status refresh and update loop.
                if (!checkPermissions)
                {
                    await DisplayAlert("Ошибка", "Без разрешений работать не получится.", "Закрыть");
                    var service = App.GetService<DordeVik.Interfaces.ICloseApplication>();
                    service.Close();
                    return;
                }
            }
            catch (Exception exception)
            {
                // An exception here is only shown; startup continues with the folder step.
                await DisplayAlert("debug", "Ошибка разрешений\r\n" + exception, "ok");
            }
            try
            {
                var reportsFolder = fileWorker.GetReportsPath();
                if (!fileWorker.DirectoryExists(reportsFolder))
                {
                    fileWorker.DirectoryCreate(reportsFolder);
                }
            }
            catch (Exception exception)
            {
                await DisplayAlert("debug", "Ошибка папки с отчетами\r\n" + exception, "ok");
            }
        }

        UpdateServerStatus();
        
        // Runs on every appearance, restarting the loop that Disappearing stopped.
        StartPeriodicUpdateCheck();
    }

    private async void ButtonAddReport_OnClicked(object? sender, EventArgs e)
    {
        // Assumes a logged-in user; the null-forgiving operator throws if State.User is null.
        var reportModel = new ReportModel(true, _loginStorage.State.User!.Id);
        await Navigation.PushAsync(new ReportPage(reportModel));
    }

    private async void ButtonGotoReports_OnClicked(object? sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("//InspectionsPage");
    }

    private async void Logoff_OnClicked(object? sender, EventArgs e)
    {
        await _loginStorage.LogoffAsync();
    }

    private void ButtonLaw_OnClicked(object? sender, EventArgs e)
    {
    }

    /// <summary>
    /// The previous loop stops at its next cancellation check, so at most one loop keeps repeating
    /// at a time.
    /// </summary>
    private void StartPeriodicUpdateCheck()
    {
        _updateCheckCancellation?.Cancel();
        _updateCheckCancellation?.Dispose();
        _updateCheckCancellation = new System.Threading.CancellationTokenSource();
        var cancellationToken = _updateCheckCancellation.Token;

        // The first check runs at once, then every 10 seconds. The token passed to Task.Run also
        // prevents the task from starting if it is already cancelled.
        _ = Task.Run(async () =>
        {
            await CheckForUpdatesAsync();
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Only the delay observes the token; CheckForUpdatesAsync catches its own
                    // errors, so the loop does not die on a failed check.
                    await Task.Delay(TimeSpan.FromSeconds(10), cancellationToken);
                    await CheckForUpdatesAsync();
                    UpdateServerStatus();
                }
                catch (TaskCanceledException)
                {
                    break;
                }
            }
        }, cancellationToken);
    }

    private async Task CheckForUpdatesAsync()
    {
        try
        {
            // A null result means no newer version, which clears the stored update and resets the
            // button text.
            var update = await _updateService.CheckForUpdatesAsync();
            if (update != null)
            {
                // Set before the UI post so the button handler sees the update as soon as the
                // button becomes available.
                _availableUpdate = update;
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _vm.IsUpdateAvailable = true;
                    _vm.UpdateButtonText = $"Обновить до v{update.Version}";
                });
                _logger.LogInformation($"Update available: {update.Version}");
            }
            else
            {
                _availableUpdate = null;
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _vm.IsUpdateAvailable = false;
                    _vm.UpdateButtonText = "Обновлений нет";
                });
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error checking for updates");
        }
    }

    private async void ButtonUpdate_OnClicked(object? sender, EventArgs e)
    {
        try
        {
            // Returns silently when no update has been recorded.
            if (_availableUpdate == null)
                return;

            // For version 1.2.3 with empty notes, the message is "Доступна новая версия: 1.2.3", a
            // blank line, then the download question.
            var message = $"Доступна новая версия: {_availableUpdate.Version}\n\n";
            if (!string.IsNullOrEmpty(_availableUpdate.ReleaseNotes))
                message += $"{_availableUpdate.ReleaseNotes}\n\n";
            message += "Скачать и установить обновление?";

            if (!await DisplayAlert("Доступно обновление", message, "Скачать", "Отмена"))
                return;

            DordeVik.Helpers.UserDialogs.Instance.ShowLoading("Скачивание обновления...", false);

            // The progress callback may run off the UI thread, so each percentage is posted to the
            // main thread to rewrite the loading text.
            var apkPath = await _updateService.DownloadApkAsync(_availableUpdate, progress =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DordeVik.Helpers.UserDialogs.Instance.ShowLoading($"Скачивание обновления... {progress}%", false);
                });
            });

            DordeVik.Helpers.UserDialogs.Instance.HideLoading();

            // A null or empty path counts as a failed download.
            if (string.IsNullOrEmpty(apkPath))
            {
                await DisplayAlert("Ошибка", "Не удалось скачать обновление", "ОК");
                return;
            }

            var install = await DisplayAlert("Обновление скачано", "Обновление успешно скачано. Установить сейчас?", "Установить", "Позже");
            if (install)
            {
                _updateService.InstallApk(apkPath);
            }
            else
            {
                // apkPath is not stored, so a later tap goes through the download again.
                _vm.UpdateButtonText = "Установить обновление";
            }
        }
        catch (Exception ex)
        {
            // Hides the loading overlay in case the exception was thrown while it was shown.
            DordeVik.Helpers.UserDialogs.Instance.HideLoading();
            _logger.LogError(ex, "Error updating app");
            await DisplayAlert("Ошибка", $"Не удалось обновить приложение:\n{ex.Message}", "ОК");
        }
    }
}
