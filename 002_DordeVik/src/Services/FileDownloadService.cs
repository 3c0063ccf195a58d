/*
 * Talks to a report server and to the device file system. PrepareReport asks the server to build a
 * report for a uid and polls its progress. DownloadFileAsync streams a file into the public
 * Downloads folder, and OpenFileAsync and ShareFileAsync hand a saved path to the system viewer or
 * share sheet. The injected HttpClient and IServerExchange supply the transport and the base API
 * address, and the logger comes from the app-wide LoggingService. The calls share no state; a
 * caller chains them by passing the returned path along.
 */
using System.IO;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Android.OS;
using DordeVik.Interfaces;
using CaltaLix.Models.Report;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Storage;

namespace DordeVik.Services;
public class FileDownloadService
{
    private readonly ILogger<FileDownloadService> _logger;
    private HttpClient _httpClient;
    private readonly IServerExchange _serverExchange;

    public FileDownloadService(HttpClient httpClient, IServerExchange serverExchange)
    {
        _httpClient = httpClient;
        _serverExchange = serverExchange;
        // Resolved from the app container rather than injected, so App.GetService must already
        // work when this service is constructed.
        _logger = App.GetService<LoggingService>().CreateLogger<FileDownloadService>();
    }

    /// <summary>
    /// Скачивает файл по указанному URL и сохраняет его в папку Downloads устройства
    /// </summary>
    /// <param name="url">URL файла для скачивания</param>
    /// <param name="fileName">Имя файла для сохранения</param>
    /// <param name="progress">Прогресс скачивания (0.0 - 1.0)</param>
    /// <param name="cancellationToken">Токен отмены операции</param>
    /// <returns>Путь к сохраненному файлу</returns>
    public async Task<string> DownloadFileAsync(
        string url,
        string fileName,
        IProgress<double> progress = null,
        CancellationToken cancellationToken = default)
    {
        try
        {
            // ResponseHeadersRead returns once the headers arrive, so the body is read as a stream
            // below instead of being buffered whole in memory. A non-success status throws before
            // any file is created.
            using var response = await _httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            response.EnsureSuccessStatusCode();

            // A missing Content-Length becomes -1, which turns progress reporting off; the
            // download still runs to the end of the stream.
            var totalBytes = response.Content.Headers.ContentLength ?? -1L;
            var canReportProgress = totalBytes != -1 && progress != null;

            // Получаем путь для сохранения файла

            var downloadPath = GetDownloadPath(fileName);

            // Создаем файл и поток для записи
            using var contentStream = await response.Content.ReadAsStreamAsync(cancellationToken);
            // FileMode.Create truncates an existing file of the same name, and the final true
            // enables asynchronous I/O for the WriteAsync calls.
            using var fileStream = new FileStream(downloadPath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true);

            var buffer = new byte[8192];
            var totalRead = 0L;
            var bytesRead = 0;

            while ((bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
            {
                await fileStream.WriteAsync(buffer, 0, bytesRead, cancellationToken);
                totalRead += bytesRead;

                if (canReportProgress)
                {
                    // The value is a fraction from 0.0 to 1.0. For example, 4096 of 16384 bytes
                    // read gives 0.25. A body longer than the announced length pushes it past 1.
                    var progressValue = (double)totalRead / totalBytes;
                    progress.Report(progressValue);
                }
            }

            return downloadPath;
        }
        catch (Exception e)
        {
            // Logged at debug level and rethrown, so callers still see the HTTP, I/O or
            // cancellation exception.
            _logger.LogDebug("Download error: " + e.Message);
            throw;
        }
    }


    public async Task<string> PrepareReport(string uid,
        IProgress<double> progress = null,
        CancellationToken cancellationToken = default)
    {
        using var _ = _logger.BeginScope("PrepareReport");
        try
        {
            // Both URLs are built by plain concatenation, so UriApi has to end with a slash, and
            // uid is inserted without escaping.
            var urlPrepare = _serverExchange.UriApi + "report/prepare/" + uid;
            var urlProgress = _serverExchange.UriApi + "report/progress/" + uid;
            
            _logger.LogDebug($"Prepare report: {urlPrepare}");
            // An empty JSON object is posted only to start preparation. A non-success status ends
            // the method with null.
            using var response = await _httpClient.PostAsJsonAsync(urlPrepare, new Object(), cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError("Prepare report failed: {urlPrepare}", urlPrepare);
                return null;
            }
            _logger.LogDebug("Prepare report success");
            var start = DateTimeOffset.UtcNow;
            // Polling gives up once more than a minute has passed since the prepare request
            // succeeded. The check runs after each attempt, so the last request can run past the
            // minute.
            var timeout = TimeSpan.FromMinutes(1);
            
            while (true)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }
                try
                {
                    using var responseProgress = await _httpClient.GetAsync(urlProgress, cancellationToken);
                    var jsonProgress = await responseProgress.Content.ReadAsStringAsync(cancellationToken);
                    // Unlike in DownloadFileAsync, progress here is passed on in the server's own
                    // units, and only a value equal to 100 counts as finished. A null
                    // deserialization result throws below and is handled like any other failed
                    // poll.
                    var progressResponse = System.Text.Json.JsonSerializer.Deserialize<ProgressResponse>(jsonProgress);
                    _logger.LogDebug("Progess answer: {json}", jsonProgress);
                    progress?.Report(progressResponse.Progress);
                    if (progressResponse.Progress == 100)   
                    {
                        _logger.LogDebug("Prepare report finished");
                        return "ok";
                    }
                    _logger.LogDebug("Prepare report progress: {Progress}", progressResponse.Progress);
                }
                catch (Exception e)
                {
                    // A failed poll (network error or bad JSON) is only logged, and the loop keeps
                    // going until the timeout.
                    _logger.LogError(e, "Prepare report error");
                }
                if (DateTimeOffset.UtcNow.Subtract(start) > timeout)
                {
                    _logger.LogError("Prepare report timeout");
                    return null;
                }
                // Cancellation during this delay throws OperationCanceledException, which the
                // outer catch turns into a null result.
                await Task.Delay(1000, cancellationToken);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Prepare report error");
        }
        return null;
    }
    
    /// <summary>
    /// Targets the shared public Downloads directory rather than app-private storage. fileName is
    /// combined as given.
    /// </summary>
    private string GetDownloadPath(string fileName)
    {
        // Получаем папку загрузок устройства
        var downloadsDir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
        return Path.Combine(downloadsDir.AbsolutePath, fileName);
    }

    /// <summary>
    /// Открывает скачанный файл с помощью системного приложения
    /// </summary>
    /// <param name="filePath">Путь к файлу</param>
    public async Task<bool> OpenFileAsync(string filePath)
    {
        try
        {
            // Используем системный механизм для открытия файла
            await Launcher.OpenAsync(new OpenFileRequest
            {
                File = new ReadOnlyFile(filePath)
            });
            // True only means the launcher request completed without throwing. Any exception is
            // logged and reported as false.
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogDebug($"Error opening file: {ex.Message}");
            return false;
        }
    }

    /// <summary>
    /// Поделиться файлом через стандартное диалоговое окно
    /// </summary>
    /// <param name="filePath">Путь к файлу</param>
    /// <param name="title">Заголовок диалога</param>
    public async Task<bool> ShareFileAsync(string filePath, string title = "Поделиться файлом")
    {
        try
        {
            await Share.RequestAsync(new ShareFileRequest
            {
                Title = title,
                File = new ShareFile(filePath)
            });
            // Follows the same contract as OpenFileAsync: exceptions become false.
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogDebug($"Error sharing file: {ex.Message}");
            return false;
        }
    }
}
