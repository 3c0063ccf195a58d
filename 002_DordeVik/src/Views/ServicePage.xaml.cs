/*
 * Deletes all stored reports after the user confirms, and exports the log files to an archive that
 * the user can then share. Each button handler shows a loading indicator around its long call,
 * hides it on success and again in its catch block, logs any failure and shows the exception
 * message in an alert. The reports factory comes from the app's service container. The injected
 * logging service only creates this page's logger, and the export handler fetches the logging
 * service from the container again.
 */
using DordeVik.Helpers;
using DordeVik.Interfaces;
using DordeVik.Services;
using Microsoft.Extensions.Logging;

namespace DordeVik.Views;

public partial class ServicePage : ContentPage
{
    private readonly IReportsFactory _reportsFactory;
    private readonly ILogger<ServicePage> _logger;

    public ServicePage(LoggingService loggingService)
    {
        _reportsFactory = App.GetService<IReportsFactory>();
        _logger = loggingService.CreateLogger<ServicePage>();

        InitializeComponent();
    }

    /// <summary>
    /// The handler is async void, so nothing awaits it, and any exception that escapes it would go
    /// unhandled; the catch below keeps every failure inside the page.
    /// </summary>
    private async void ButtonDropAll_OnClicked(object sender, EventArgs e)
    {
        try
        {
            var confirm = await DisplayAlert(
                "Внимание",
                "Все осмотры будут удалены с устройства. Это действие необратимо!",
                "Да, удалить все",
                "Отмена");

            // Declining the prompt returns before the loading indicator is shown.
            if (!confirm)
                return;

            UserDialogs.Instance.ShowLoading("Удаление отчетов...", false);
            await _reportsFactory.DropAll();
            UserDialogs.Instance.HideLoading();

            await DisplayAlert("Готово", "Все отчеты успешно удалены", "ОК");
        }
        catch (Exception ex)
        {
            // This removes the indicator if DropAll threw while it was still showing.
            UserDialogs.Instance.HideLoading();
            _logger.LogError(ex, "Failed to delete all reports");
            await DisplayAlert("Ошибка", $"Не удалось удалить отчеты:\n{ex.Message}", "ОК");
        }
    }

    private async void ButtonExportLogs_OnClicked(object sender, EventArgs e)
    {
        try
        {
            UserDialogs.Instance.ShowLoading("Экспорт логов...", false);

            // Получаем путь к архиву с логами
            var loggingService = App.GetService<LoggingService>();
            var archivePath = await loggingService.ExportLogsToArchiveAsync();

            UserDialogs.Instance.HideLoading();

            var answer = await DisplayAlert(
                "Успешно",
                $"Логи экспортированы в:\n{archivePath}",
                "Поделиться",
                "Закрыть");

            // The answer is true only when the user taps the share button.
            if (answer)
            {
                await ShareLogsArchive(archivePath);
            }
        }
        catch (Exception ex)
        {
            UserDialogs.Instance.HideLoading();
            _logger.LogError(ex, "Failed to export logs");
            await DisplayAlert("Ошибка", $"Не удалось экспортировать логи:\n{ex.Message}", "ОК");
        }
    }

    /// <summary>
    /// Share failures get their own catch, so they are logged and reported as sharing errors, not
    /// as export errors in the caller.
    /// </summary>
    private async Task ShareLogsArchive(string archivePath)
    {
        try
        {
            // A missing archive gets a plain message here instead of a failure from the share
            // request.
            if (!File.Exists(archivePath))
            {
                await DisplayAlert("Ошибка", "Файл архива не найден", "ОК");
                return;
            }

            await Share.Default.RequestAsync(new ShareFileRequest
            {
                Title = "Поделиться логами",
                File = new ShareFile(archivePath)
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to share logs archive");
            await DisplayAlert("Ошибка", $"Не удалось поделиться файлом:\n{ex.Message}", "ОК");
        }
    }
}
