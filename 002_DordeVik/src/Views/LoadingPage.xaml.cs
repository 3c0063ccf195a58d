/*
 * Runs the app's startup sequence when this page appears: it loads the saved login, migrates the
 * local database and validates the server connection, showing a status text before each step. It
 * then makes the injected shell the first window's page, and sends the user to the login route
 * when the loaded state is not logged in. The catch branch shows an error status and does the same
 * shell swap and login check, so a failure in any step still leads into the app. The login storage
 * and shell are passed in; the other two services come from the app's service lookup.
 */
using DordeVik.Interfaces;
using CaltaLix.Models.Field;
using DordeVik.Services;

namespace DordeVik.Views;

public partial class LoadingPage : ContentPage
{
    private readonly LoginStorage _loginStorage;
    private readonly IServerExchange _serverExchange;
    private readonly AppShell _appShell;
    private readonly DatabaseMigrationService _migrationService;

    public LoadingPage(LoginStorage loginStorage, AppShell appShell)
    {
        _loginStorage = loginStorage;
        _appShell = appShell;
        _serverExchange = App.GetService<IServerExchange>();
        _migrationService = App.GetService<DatabaseMigrationService>();

        InitializeComponent();
    }

    /// <summary>
    /// OnAppearing is an override, so it has to be async void; InitializeAppAsync catches every
    /// exception itself, so nothing escapes here.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await InitializeAppAsync();
    }

    private async Task InitializeAppAsync()
    {
        try
        {
            StatusLabel.Text = "Загрузка данных пользователя...";
            // These short delays give the UI thread a chance to draw the new status text before
            // the next step starts.
            await Task.Delay(100);
            
            // The login is loaded first because its IsLogined state decides the final navigation.
            await _loginStorage.LoadLoginAsync();

            StatusLabel.Text = "Подготовка базы данных...";
            await _migrationService.MigrateDatabaseAsync();
            
            
            StatusLabel.Text = "Подключение к серверу...";
            await Task.Delay(100);
            
            await _serverExchange.ValidateConnection();

            // Show main shell
            StatusLabel.Text = "Загрузка...";

            await Task.Delay(100);

            // If Current is null, the comparison is false and the shell swap is skipped.
            if (Microsoft.Maui.Controls.Application.Current?.Windows.Count > 0)
            {
                Microsoft.Maui.Controls.Application.Current.Windows[0].Page = _appShell;
            }

            
            // Shell.Current is used only after the shell has become the window's page and has had
            // a moment to settle.
            await Task.Delay(50);

            if (!_loginStorage.State.IsLogined)
            {
                await Shell.Current.GoToAsync("//LoginPage");
            }
        }
        catch (Exception ex)
        {
            StatusLabel.Text = "Ошибка инициализации";
            await Task.Delay(1000);
            
            // Still navigate to main app even if some operations fail
            if (Microsoft.Maui.Controls.Application.Current?.Windows.Count > 0)
            {
                Microsoft.Maui.Controls.Application.Current.Windows[0].Page = _appShell;
            }

            await Task.Delay(50);

            if (!_loginStorage.State.IsLogined)
            {
                await Shell.Current.GoToAsync("//LoginPage");
            }
        }
    }
}
