/*
 * Builds the app's Serilog pipeline and looks after the log folder. The constructor creates the
 * folder, sets up a daily-rolling file sink and a debug sink, installs the result as the global
 * Serilog logger, and starts two timers. One timer zips the folder and posts it to a server URL
 * every six hours. The other deletes log files older than fourteen days each night at 03:00 local
 * time. CreateLogger<T> wraps the same Serilog logger for Microsoft.Extensions.Logging consumers
 * such as the other services, and ExportLogsToArchiveAsync writes a zip to public Downloads on
 * demand.
 */
using Android.Content;
using Android.OS;
using DordeVik;
using CaltaLix.Interfaces;

using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Events;

namespace DordeVik.Services
{
    public class LoggingService   
    {
        private readonly IFileWorker _fileWorker;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly Serilog.Core.Logger _logger;
        private readonly Timer _uploadTimer; // 21600000 = 6 часов
        private readonly Timer _cleanupTimer;
        /// <summary>
        /// Stays empty until SetLogServerUrl is called; UploadLogsToServerAsync checks it on every
        /// tick.
        /// </summary>
        private string _logServerUrl;

        public LoggingService(IFileWorker fileWorker, IHttpClientFactory httpClientFactory)
        {
            _fileWorker = fileWorker;
            _httpClientFactory = httpClientFactory;
            var logsPath = GetLogsPath();
            
            // Создаём папку, если она не существует
            _fileWorker.DirectoryCreate(logsPath);

            // The upload timer below fires immediately, so its first tick finds this empty and
            // only logs a warning, unless SetLogServerUrl has run before that tick.
            _logServerUrl = ""; 
            
            // The minimum level of Debug applies to the whole pipeline, so the Verbose level on
            // the file sink adds no further filter. The size limit works out to 1024*1024*1024 =
            // 1,073,741,824 bytes per file. With RollingInterval.Day, Serilog puts the date into
            // each file name before the extension and keeps at most 14 such files.
            _logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .Enrich.FromLogContext()
                .WriteTo.File(
                    Path.Combine(logsPath, "log-.log"),
                    LogEventLevel.Verbose,
                    "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj} {Properties}{NewLine}{Exception}",
                    fileSizeLimitBytes: 1024 * 1024 * 1024,  // ✅ размер file Log (1 ГБ)
                    rollingInterval: RollingInterval.Day,
                    retainedFileCountLimit: 14
                    ) // ✅ храним 14 файлов файлов 
                .WriteTo.Debug()
                .CreateLogger();
              
            // Installing it globally makes static Serilog.Log calls write to the same files and
            // sinks.
            Serilog.Log.Logger = _logger;
            
            // Таймер на отправку логов раз в 6 часов
            _uploadTimer = new Timer(async _ => await UploadLogsToServerAsync(), null, TimeSpan.Zero, TimeSpan.FromHours(6));

            // Таймер на удаление старых логов в 3:00
            var now = DateTime.Now;
            // Finds the next 03:00 local time. At 14:20, today's 03:00 has already passed, so the
            // first run moves to tomorrow and the initial delay is 12 h 40 min. At 02:00 the delay
            // is 1 h, and at exactly 03:00 it is zero.
            var firstRun = new DateTime(now.Year, now.Month, now.Day, 3, 0, 0);
            if (now > firstRun) firstRun = firstRun.AddDays(1);
            var initialDelay = firstRun - now;
            
            // After the first run the timer repeats every 24 hours of elapsed time, so it can
            // drift away from 03:00 after a clock change.
            _cleanupTimer = new Timer(async _ => await CleanupOldLogsAsync(), null, initialDelay, TimeSpan.FromDays(1));
        }
        
        /// <summary>
        /// Возвращает путь к папке с логами
        /// </summary>
        public string GetLogsPath()
        {
            // Uses the app-specific external files folder. If Android returns null, the empty
            // fallback turns the result into the relative path Logs.
            return Path.Combine(Android.App.Application.Context.GetExternalFilesDir(null)?.AbsolutePath ?? "", "Logs");
        }
        
        public void SetLogServerUrl(string url)
        {
            _logServerUrl = url;
        }
        
        public Microsoft.Extensions.Logging.ILogger<T> CreateLogger<T>()
        {
            // Each call builds a new LoggerFactory. With dispose: false, disposing that factory
            // does not dispose the shared Serilog logger, which lives until Dispose. The activity
            // options add the span, trace and parent IDs of the current Activity to log scopes.
            return LoggerFactory.Create(builder =>
            {
                builder.AddSerilog(_logger, dispose: false);
                builder.Configure(options =>
                {
                    options.ActivityTrackingOptions = ActivityTrackingOptions.SpanId
                                                      | ActivityTrackingOptions.TraceId
                                                      | ActivityTrackingOptions.ParentId;
                });
            }).CreateLogger<T>();
        }
        
        public void LogDebug(string message)
        {
            _logger.Debug(message);
        }
        
        public void LogInformation(string message)
        {
            _logger.Information(message);
        }
        
        public void LogWarning(string message)
        {
            _logger.Warning(message);
        }
        
        public void LogError(string message, Exception? exception = null)
        {
            if (exception != null)
            {
                // The exception overload keeps the stack trace, which the file template writes
                // through its {Exception} placeholder.
                _logger.Error(exception, message);
            }
            else
            {
                _logger.Error(message);
            }
        }
        /// <summary>
        /// Экспортирует все логи в zip-архив и возвращает путь к архиву
        /// </summary>
        public async Task<string> ExportLogsToArchiveAsync()
        {
            try
            {
                // The method contains no await, so it runs synchronously on the caller's thread.
                // The rethrown exception surfaces when the returned task is awaited.
                var logsPath = GetLogsPath();
                // The timestamp has one-second resolution, so two exports within the same second
                // map to the same archive name.
                var timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
                var archiveName = $"logs_{timestamp}.zip";
                
                // Путь к Downloads (публичная директория)
                var downloadsPath = Path.Combine(
                    Android.OS.Environment.ExternalStorageDirectory.AbsolutePath,
                    Android.OS.Environment.DirectoryDownloads ?? string.Empty,
                     "ValdazoCheck",
                    archiveName);

                // убедиться, что папка существует
                var targetDir = Path.GetDirectoryName(downloadsPath);
                if (!Directory.Exists(targetDir))
                {
                    Directory.CreateDirectory(targetDir);
                }
                
                // Удаляем старый архив если есть
                if (File.Exists(downloadsPath))
                {
                    // ZipFile.CreateFromDirectory throws if the destination file already exists,
                    // so any same-named archive is removed first.
                    File.Delete(downloadsPath);
                }
                
                // Создаём архив
                System.IO.Compression.ZipFile.CreateFromDirectory(logsPath, downloadsPath);
                
                LogInformation($"Logs exported to archive: {downloadsPath}");
                
                return downloadsPath;
            }
            catch (Exception ex)
            {
                LogError("Failed to export logs to archive", ex);
                throw;
            }
        }
        
        /// <summary>
        /// Отправляет содержимое папки логов в виде zip-архива на сервер
        /// </summary>    
        public async Task UploadLogsToServerAsync()
        {
            // Whitespace-only URLs count as unset.
            if (string.IsNullOrWhiteSpace(_logServerUrl))
            {
                LogWarning("Log server URL is not configured. Skipping log upload.");
                return;
            }

            // A new GUID per call keeps overlapping uploads from sharing an archive file.
            var tempArchivePath = Path.Combine(Path.GetTempPath(), $"logs_{Guid.NewGuid()}.zip");
            try
            {
                var logsPath = GetLogsPath();
            
                // Сжимаем папку логов во временный архив
                System.IO.Compression.ZipFile.CreateFromDirectory(logsPath, tempArchivePath);

                // Отправляем через HttpClient в качестве stream-content
                using var httpClient = _httpClientFactory.CreateClient();
                // The using declarations dispose the stream at the end of the try block, before
                // the finally runs, so the temporary archive is closed by the time it is deleted.
                using var fileStream = File.OpenRead(tempArchivePath);
                using var content = new StreamContent(fileStream);
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/zip");

                var response = await httpClient.PostAsync(_logServerUrl, content);
                // A non-success status throws here and is logged by the catch. Nothing is retried
                // until the next six-hour tick.
                response.EnsureSuccessStatusCode();

                LogInformation($"Logs successfully uploaded to server: {_logServerUrl}");
            }
            catch (Exception ex)
            {
                LogError("Failed to upload logs to server", ex);
            }
            finally
            {
                // Удаляем временный архив после отправки, удачной или нет
                if (File.Exists(tempArchivePath))
                {
                    File.Delete(tempArchivePath);
                }
            }
        }

        public async Task CleanupOldLogsAsync()
        {
            try
            {
                var logsPath = GetLogsPath();
                if (!Directory.Exists(logsPath))
                {
                    return;
                }
                // Age is measured by last write time: a file last written 15 days ago is deleted,
                // while one written 13 days ago stays. This runs alongside Serilog's own 14-file
                // retention.
                var cutoff = DateTime.Now.AddDays(-14);
                // Only files matching *.log are considered; the rolled files from the log-.log
                // template match, and other files in the folder are left alone.
                var files = Directory.GetFiles(logsPath, "*.log");

                foreach (var file in files)
                {
                    var info = new FileInfo(file);
                    if (info.LastWriteTime < cutoff)
                    {
                        File.Delete(file);
                        LogInformation($"Deleted old log file: {file}");
                    }
                }
            }
            catch (Exception ex)
            {
                LogError("Failed to cleanup old logs", ex);
            }
        }

        public void Dispose()
        {
            // The timers are disposed first so no new tick starts after the logger is gone.
            // Disposing the Serilog logger then flushes the file sink.
            _uploadTimer?.Dispose();
            _cleanupTimer?.Dispose();
            _logger?.Dispose();
        }
    }
}
