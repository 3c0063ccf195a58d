/*
 * Backs the main screen: it builds a version label from the app's version and build strings,
 * exposes login, sync and update fields that are filled from outside, and offers a command that
 * opens a fixed web page in the system-preferred browser.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DordeVik.ViewModels;

public partial class AboutViewModel : BaseViewModel
{
    [ObservableProperty] private string login;
    [ObservableProperty] private string appVersion;
    [ObservableProperty] private string syncStatus;
    [ObservableProperty] private bool isUpdateAvailable = false;
    [ObservableProperty] private string updateButtonText = "Обновить приложение";

    public AboutViewModel()
    {
        Title = "Главная";
        AppVersion = $"Версия: {AppInfo.Current.VersionString} ({AppInfo.Current.BuildString})";
    }

    [RelayCommand]
    private async Task OpenWeb()
    {
        await Browser.Default.OpenAsync(
            uri: "https://aka.ms/xamain-quickstart",
            launchMode: BrowserLaunchMode.SystemPreferred
        );
    }
}
