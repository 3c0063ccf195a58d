/*
 * Keeps locally stored reports and their photos in step with a server: a SignalR hub connection
 * supplies report hashes, missing-photo lists and change notifications, and REST calls carry the
 * report bodies and photo files. StartAsync builds the hub connection, connects with retries and
 * launches SyncLoop, which runs PerformSyncAsync every 30 seconds. Each pass posts new reports,
 * updates reports whose hashes differ, then uploads missing photos three at a time. The running
 * flag, the cancellation token source and the hub connection are shared by the loop, the hub event
 * handlers, the authentication-change handler and StopAsync. StopAsync clears the flag before
 * cancelling so that no handler reconnects during shutdown.
 */
using DordeVik.Interfaces;
using CaltaLix.Interfaces;
using CaltaLix.Models.Report;
using CaltaLix.Models.Types;
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;

namespace DordeVik.Services;

/// <summary>
/// Сервис для синхронизации данных между Android и сервером через SignalR + REST API
/// </summary>
public class SignalRSyncService : IServerExchange, IDisposable
{
    public static readonly string UriServer = Environment.GetEnvironmentVariable("DORDEVIK_SERVER_URL") is { Length: > 0 } url
        ? url.TrimEnd('/') + "/"
        : Debugger.IsAttached ? UriServerLocal : UriServerLocal;
    /// <summary>
    /// Static initializers run in textual order, so this must stay below UriServer. If it were
    /// moved above, UriServer would still be null here, and null + "hubs/sync" gives just
    /// "hubs/sync".
    /// </summary>
    private static readonly string HubUrl = UriServer + "hubs/sync";

    private IReportsFactory reportsFactory;
    /// <summary>
    /// Provides the authentication check, the access token for the hub, the authenticated
    /// HttpClient, and the AuthenticationStateChanged event that drives restarts.
    /// </summary>
    private AuthService authService;
    private IFileWorker fileWorker;
    private readonly ILogger _logger;
    private const string UriServerSim = "http://10.0.2.2:5000/";
    private const string UriServerLocal = "https://sync-server.example/";

    /// <summary>
    /// Replaced by BuildHubConnection on every start or reset and set to null by StopAsync. Only
    /// ResetConnectionAsync and StopAsync take _hubConnectionLock before swapping it.
    /// </summary>
    private HubConnection? _hubConnection;
    /// <summary>
    /// Created fresh by each StartAsync. Its token is read by the loop delays, connection attempts,
    /// hub invocations and photo semaphore waits, so one Cancel in StopAsync stops all of them.
    /// </summary>
    private CancellationTokenSource? _cancellationTokenSource;
    private Task? _syncTask;
    /// <summary>
    /// Set before any await in StartAsync and cleared first in StopAsync, so the Closed handler and
    /// ResetConnectionAsync can see a stop before the connection is torn down.
    /// </summary>
    private bool _isRunning;
    /// <summary>
    /// Single-slot lock that keeps ResetConnectionAsync and StopAsync from disposing or rebuilding
    /// the connection at the same time.
    /// </summary>
    private readonly SemaphoreSlim _hubConnectionLock;
    public event EventHandler<SyncProgressEventArgs>? SyncProgressChanged;
    public event EventHandler<bool>? ConnectionStatusChanged;
    /// <summary>
    /// Allows at most three photo uploads in flight at once.
    /// </summary>
    private readonly SemaphoreSlim _photoUploadSemaphore;
    /// <summary>
    /// Both counters are zeroed at the start of every SyncPhotosAsync pass and are read together by
    /// RaiseSyncProgress.
    /// </summary>
    private int _photoUploadCount;
    private int _totalPhotosToUpload;

    public string UriApi { get => UriServer + "api/"; }

    public string UriSite { get => UriServer; }

    /// <summary>
    /// True only when a connection exists and is in the Connected state; Connecting and
    /// Reconnecting count as not valid.
    /// </summary>
    public bool IsValidate
    {
        get
        {
            return _hubConnection is null ? false : _hubConnection.State == HubConnectionState.Connected;
        }
    }

    public SignalRSyncService(IReportsFactory reportsFactory, AuthService authService,
        IFileWorker fileWorker, LoggingService loggingService)
    {
        this.reportsFactory = reportsFactory;
        this.authService = authService;
        this.fileWorker = fileWorker;
        this._logger = loggingService.CreateLogger<SignalRSyncService>();
        _hubConnectionLock = new SemaphoreSlim(1, 1);
        // No maximum count is given, so releasing more than was acquired would not throw here;
        // UploadPhotoAsync releases only after a successful wait.
        _photoUploadSemaphore = new SemaphoreSlim(3);
    }

    /// <summary>
    /// Called by the app to make sure the service runs. The handler is removed and then added
    /// again, so repeated calls never stack duplicate subscriptions. Any exception, including one
    /// from authService.InitializeAsync, is swallowed and reported as false.
    /// </summary>
    public async Task<bool> ValidateConnection()
    {
        try
        {
            await authService.InitializeAsync();

            authService.AuthenticationStateChanged -= OnAuthenticationStateChanged;
            authService.AuthenticationStateChanged += OnAuthenticationStateChanged;

            // Запускаем сервис если ещё не запущен
            if (!_isRunning)
                await StartAsync();

            return _hubConnection is null
            ? false : _hubConnection.State == HubConnectionState.Connected;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    /// <summary>
    /// Runs one sync pass immediately, outside the 30-second schedule. It returns false when the
    /// hub is not connected, and it passes on any exception that PerformSyncAsync rethrows.
    /// </summary>
    public async Task<bool> ForceUploadReports()
    {
        return await PerformSyncAsync();
    }

    /// <summary>
    /// The handler is async void to fit the event signature, so the code that raises the event does
    /// not wait for the restart to finish.
    /// </summary>
    private async void OnAuthenticationStateChanged(object? sender, bool isAuthenticated)
    {
        // On login the service is stopped and started again, so that a new hub connection is built
        // and asks the token provider for the new user's token.
        if (isAuthenticated)
        {
            _logger.LogDebug("Authentication state changed - restarting SignalR connection");

            // Перезапускаем если сервис работал
            if (_isRunning)
            {
                await StopAsync();
            }

            await StartAsync();
        }
        else
        {
            _logger.LogDebug("User logged out - stopping SignalR connection");

            // Останавливаем если выход
            await StopAsync();
        }
    }

    /// <summary>
    /// Запустить периодическую синхронизацию
    /// </summary>
    public async Task StartAsync()
    {
        // The flag is set before the first await, so a second call that arrives during connecting
        // returns here instead of building another connection.
        if (_isRunning) return;
        _isRunning = true;
        // Must exist before BuildHubConnection and StartConnectionAsync, because the Closed
        // handler and the retry delays read its token.
        _cancellationTokenSource = new CancellationTokenSource();

        // Настройка SignalR Hub для уведомлений
        BuildHubConnection();

        // The sync loop starts even if connecting fails; PerformSyncAsync simply returns false on
        // each pass until the connection is up.
        await StartConnectionAsync();

        // Запускаем фоновый цикл синхронизации
        _syncTask = Task.Run(async () => await SyncLoop(), _cancellationTokenSource.Token);
    }

    /// <summary>
    /// Создать подключение к Hub с обработчиками событий
    /// </summary>
    private void BuildHubConnection()
    {
        // Called by StartAsync and ResetConnectionAsync. Each call creates a new connection
        // object, so every handler below is attached again to that instance.
        _logger.LogDebug("Starting SignalR Sync Service, Hub URL: {HubUrl}", HubUrl);

        // Automatic reconnect tries after 0, 1, 2 and 4 seconds; after the fourth failure the
        // connection closes and the Closed handler below takes over.
        _hubConnection = new HubConnectionBuilder()
            .WithUrl(HubUrl, options =>
            {
                // The client calls this provider each time it connects or reconnects, so each
                // attempt gets a current token.
                options.AccessTokenProvider = async () => await authService.GetAccessTokenAsync();
            })
            .WithAutomaticReconnect(new[] { TimeSpan.Zero, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(4) })
            .Build();

        // Регистрируем обработчики событий
        _hubConnection.On<string, string>("ReportChanged", OnReportChanged);
        // ReportChanged starts an immediate sync pass, while PhotoUploaded is only logged. These
        // names must match the methods the server calls.
        _hubConnection.On<string, string, string>("PhotoUploaded", OnPhotoUploaded);

        // While automatic reconnect is in progress, listeners are told the connection is down;
        // Reconnected reports it up again.
        _hubConnection.Reconnecting += (error) =>
        {
            _logger.LogDebug("SignalR reconnecting: {ErrorMessage}", error?.Message);
            ConnectionStatusChanged?.Invoke(this, false);
            return Task.CompletedTask;
        };

        _hubConnection.Reconnected += (connectionId) =>
        {
            _logger.LogDebug("SignalR reconnected: {ConnectionId}", connectionId);
            ConnectionStatusChanged?.Invoke(this, true);
            return Task.CompletedTask;
        };

        // Runs once automatic reconnect gives up or the connection closes. A close caused by
        // StopAsync does not reconnect, because _isRunning is already false; otherwise the handler
        // waits 5 seconds and makes a full StartConnectionAsync round.
        _hubConnection.Closed += async (error) =>
        {
            _logger.LogDebug("SignalR connection closed: {ErrorMessage}", error?.Message);
            ConnectionStatusChanged?.Invoke(this, false);

            // Если произошла ошибка и мы всё ещё работаем, пытаемся переподключиться
            if (_isRunning && !_cancellationTokenSource.Token.IsCancellationRequested)
            {
                try
                {
                    // The delay observes the token, so a StopAsync during the 5-second wait ends
                    // in the swallowed OperationCanceledException rather than in a reconnect.
                    await Task.Delay(5000, _cancellationTokenSource.Token);
                    await StartConnectionAsync();
                }
                catch (OperationCanceledException)
                {
                    // Отменено, ничего не делаем
                }
            }
        };
    }

    /// <summary>
    /// Пересоздать подключение к Hub (при неудачных попытках)
    /// </summary>
    private async Task ResetConnectionAsync()
    {
        // Under the lock, the old connection is stopped and disposed, with errors ignored because
        // it may already be broken, and a new one is built. The lock is released before
        // connecting, so that StopAsync is not blocked for the whole retry round.
        await _hubConnectionLock.WaitAsync();
        try
        {
            // Returning here skips the start call after the finally block, so a service that was
            // stopped during the failed attempts is not reconnected.
            if (!_isRunning || _cancellationTokenSource?.Token.IsCancellationRequested == true)
                return;

            try
            {
                await _hubConnection!.StopAsync();
            }
            catch { }

            try
            {
                await _hubConnection!.DisposeAsync();
            }
            catch { }

            BuildHubConnection();
        }
        finally
        {
            _hubConnectionLock.Release();
        }

        // Uses the variant that does not reset on failure, so one failed StartConnectionAsync
        // leads to at most one rebuild and never to a reset loop.
        await StartConnectionWithoutResetAsync();
    }

    /// <summary>
    /// Подключить SignalR без пересоздания Connection (для вызова из ResetConnectionAsync)
    /// </summary>
    private async Task StartConnectionWithoutResetAsync()
    {
        // Same retry round as StartConnectionAsync, except that the final failure only reports the
        // connection as down. Trace: attempt 1 fails and waits 500 ms, attempt 2 fails and waits
        // 1000 ms, attempt 3 fails and gives up, so at most 1.5 s is spent waiting.
        const int maxRetries = 3;
        int[] retryDelays = new[] { 500, 1000, 2000 }; // ms

        for (int attempt = 0; attempt < maxRetries; attempt++)
        {
            if (_cancellationTokenSource?.Token.IsCancellationRequested == true)
                return;

            try
            {
                // Проверка авторизации перед подключением
                if (!await authService.EnsureAuthenticatedAsync())
                {
                    // Not being authenticated uses the same wait slots as an exception; on the
                    // last attempt it gives up without trying to connect.
                    if (attempt < maxRetries - 1)
                    {
                        _logger.LogDebug($"Not authenticated yet, retrying in {retryDelays[attempt]}ms (attempt {attempt + 1}/{maxRetries})");
                        await Task.Delay(retryDelays[attempt], _cancellationTokenSource.Token);
                        continue;
                    }
                    else
                    {
                        _logger.LogDebug("Not authenticated after all retries, cannot start SignalR connection");
                        ConnectionStatusChanged?.Invoke(this, false);
                        return;
                    }
                }

                // Passing the token lets StopAsync abort a connect in progress; that abort lands
                // in the OperationCanceledException branch below and ends the round quietly.
                await _hubConnection!.StartAsync(_cancellationTokenSource!.Token);
                _logger.LogDebug("SignalR connected successfully");
                ConnectionStatusChanged?.Invoke(this, true);
                return;
            }
            catch (OperationCanceledException)
            {
                _logger.LogDebug("Connection attempt cancelled");
                return;
            }
            catch (Exception ex)
            {
                if (attempt < maxRetries - 1)
                {
                    _logger.LogDebug($"Error starting SignalR (attempt {attempt + 1}/{maxRetries}): {ex.Message}, retrying...");

                    if (_cancellationTokenSource?.Token.IsCancellationRequested == true)
                        return;

                    await Task.Delay(retryDelays[attempt], _cancellationTokenSource!.Token);
                }
                else
                {
                    _logger.LogDebug($"Error starting SignalR after {maxRetries} attempts: {ex.Message}");
                    ConnectionStatusChanged?.Invoke(this, false);
                }
            }
        }
    }

    /// <summary>
    /// Остановить синхронизацию
    /// </summary>
    public async Task StopAsync()
    {
        // The order matters. The flag is cleared so the Closed handler will not reconnect, the
        // token is cancelled to end the loop's delays and any pending hub calls, and the sync task
        // is awaited so no pass is still using the connection when it is disposed.
        _isRunning = false;

        _cancellationTokenSource?.Cancel();

        if (_syncTask is not null)
        {
            await _syncTask;
            _syncTask = null;
        }

        await _hubConnectionLock.WaitAsync();
        try
        {
            if (_hubConnection is not null)
            {
                // Stopping raises Closed; because _isRunning is already false, that handler does
                // not schedule a reconnect.
                await _hubConnection.StopAsync();
                await _hubConnection.DisposeAsync();
                _hubConnection = null;
            }
        }
        finally
        {
            _hubConnectionLock.Release();
        }

        // The token source is disposed last, after everything that reads its token has stopped,
        // and dropped, so a second stop finds nothing to cancel.
        _cancellationTokenSource?.Dispose();
        _cancellationTokenSource = null;
    }

    /// <summary>
    /// Подключиться к SignalR Hub
    /// </summary>
    private async Task StartConnectionAsync()
    {
        // Up to three attempts with waits of 500 and 1000 ms between them. If the third attempt
        // throws, the connection is reported down and ResetConnectionAsync rebuilds it and makes
        // one more round of three attempts.
        const int maxRetries = 3;
        int[] retryDelays = new[] { 500, 1000, 2000 }; // ms

        for (int attempt = 0; attempt < maxRetries; attempt++)
        {
            if (_cancellationTokenSource?.Token.IsCancellationRequested == true)
                return;

            try
            {
                // Проверка авторизации перед подключением
                if (!await authService.EnsureAuthenticatedAsync())
                {
                    // After three unauthenticated checks the round ends without a reset, unlike
                    // the exception path.
                    if (attempt < maxRetries - 1)
                    {
                        _logger.LogDebug($"Not authenticated yet, retrying in {retryDelays[attempt]}ms (attempt {attempt + 1}/{maxRetries})");
                        await Task.Delay(retryDelays[attempt], _cancellationTokenSource.Token);
                        continue;
                    }
                    else
                    {
                        _logger.LogDebug("Not authenticated after all retries, cannot start SignalR connection");
                        ConnectionStatusChanged?.Invoke(this, false);
                        return;
                    }
                }

                await _hubConnection.StartAsync(_cancellationTokenSource.Token);
                _logger.LogDebug("SignalR connected successfully");
                ConnectionStatusChanged?.Invoke(this, true);

                return;
            }
            catch (OperationCanceledException)
            {
                _logger.LogDebug("Connection attempt cancelled");
                return;
            }
            catch (Exception ex)
            {
                if (attempt < maxRetries - 1)
                {
                    _logger.LogDebug($"Error starting SignalR (attempt {attempt + 1}/{maxRetries}): {ex.Message}, retrying...");

                    if (_cancellationTokenSource?.Token.IsCancellationRequested == true)
                        return;

                    await Task.Delay(retryDelays[attempt], _cancellationTokenSource!.Token);
                }
                else
                {
                    _logger.LogDebug($"Error starting SignalR after {maxRetries} attempts: {ex.Message}");
                    ConnectionStatusChanged?.Invoke(this, false);
                    // Runs inside the catch of the last attempt; the loop then ends, because
                    // attempt has reached maxRetries.
                    await ResetConnectionAsync();
                }
            }
        }
    }

    /// <summary>
    /// Основной цикл синхронизации
    /// </summary>
    private async Task SyncLoop()
    {
        // Each pass is followed by a 30-second wait, so a pass that takes 4 s starts the next one
        // about 34 s after it began. After an error the loop waits 5 s instead, and cancellation
        // during either wait ends the loop.
        while (!_cancellationTokenSource.Token.IsCancellationRequested)
        {
            try
            {
                await PerformSyncAsync();

                // Интервал между проверками изменений
                await Task.Delay(TimeSpan.FromSeconds(30), _cancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception ex)
            {
                _logger.LogDebug("Sync error: " + ex.Message);
                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(5), _cancellationTokenSource.Token);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Выполнить синхронизацию данных
    /// </summary>
    private async Task<bool> PerformSyncAsync()
    {
        try
        {
            // Without a live connection nothing is compared or sent, and false tells
            // ForceUploadReports callers that no pass ran.
            if (_hubConnection?.State != HubConnectionState.Connected)
                return false;

            // Получаем локальные отчёты
            var reports = await reportsFactory.GetReports();
            // With no local reports the pass counts as successful and the server is not contacted.
            if (!reports.Any()) return true;

            // 1. Получаем список отчётов с сервера
            var serverReports = await _hubConnection.InvokeAsync<Dictionary<string, string>>(
                "GetReportHashes",
                _cancellationTokenSource.Token);

            // 2. Определяем какие отчёты нужно отправить (новые)
            var reportsToPost = reports
                .Where(r => !serverReports.ContainsKey(r.UniqueId))
                .ToList();

            // 3. Получаем хеши локальных отчётов
            var localHashes = await reportsFactory.GetAllReportHashesAsync();

            // 4. Определяем изменённые отчёты (есть на сервере, но хеши отличаются)
            var reportsToUpdate = reports
                .Where(r => serverReports.ContainsKey(r.UniqueId) &&
                           localHashes.ContainsKey(r.UniqueId) &&
                           serverReports[r.UniqueId] != localHashes[r.UniqueId])
                .ToList();

            // 5. Отправляем новые отчёты
            if (reportsToPost.Any())
            {
                // The server map goes from UniqueId to hash. Example: server {A:h1, B:h2} and
                // local reports A, B, C with hashes {A:h1, B:h3, C:h4}; C is posted, B is updated
                // and A is left alone. A report that is on the server but has no local hash is
                // neither posted nor updated.
                await PostReportsAsync(reportsToPost);
            }

            // 6. Отправляем изменённые отчёты
            if (reportsToUpdate.Any())
            {
                // Photo sync then covers every local report, including unchanged ones such as A in
                // the example above.
                await UpdateReportsAsync(reportsToUpdate);
            }

            // 7. Синхронизируем фото
            await SyncPhotosAsync(reports);

        }
        catch (Exception ex)
        {
            // The rethrow lets SyncLoop apply its 5-second back-off and lets ForceUploadReports
            // callers see the failure.
            _logger.LogDebug("Error in PerformSyncAsync: " + ex.Message);
            throw; // Пробрасываем для обработки в SyncLoop
        }

        return true;
    }

    /// <summary>
    /// Отправить новые отчёты на сервер через REST API
    /// </summary>
    private async Task PostReportsAsync(List<ReportModel> reports)
    {
        // One client serves the whole batch. A report that fails, whether by exception or by a
        // non-success status, is logged or skipped and the next one proceeds; because the server
        // still lacks it, the next pass selects it again.
        var httpClient = await authService.GetAuthenticatedHttpClientAsync();
        foreach (var report in reports)
        {
            try
            {
                var content = new StringContent(
                    report.ToJson(),
                    Encoding.UTF8,
                    "application/json");

                var response = await httpClient.PostAsync("api/report/post", content);

                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    _logger.LogDebug("Report " + report.UniqueId + " posted: " + result);

                    // Отправляем уведомление через SignalR
                    await _hubConnection.SendAsync(
                        "NotifyReportChanged",
                        report.UniqueId,
                        "created");
                }
            }
            catch (Exception ex)
            {
                _logger.LogDebug("Error posting report " + report.UniqueId + ": " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Обновить существующие отчёты на сервере через REST API
    /// </summary>
    private async Task UpdateReportsAsync(List<ReportModel> reports)
    {
        // Updates are sent with POST to the "put" route. Handling matches PostReportsAsync, and an
        // update that fails keeps its differing hash, so it is retried on the next pass.
        var httpClient = await authService.GetAuthenticatedHttpClientAsync();
        foreach (var report in reports)
        {
            try
            {
                var content = new StringContent(
                    report.ToJson(),
                    Encoding.UTF8,
                    "application/json");

                var response = await httpClient.PostAsync("api/report/put", content);

                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    _logger.LogDebug("Report " + report.UniqueId + " updated: " + result);

                    // Отправляем уведомление через SignalR
                    await _hubConnection.SendAsync(
                        "NotifyReportChanged",
                        report.UniqueId,
                        "updated");
                }
            }
            catch (Exception ex)
            {
                _logger.LogDebug("Error updating report " + report.UniqueId + ": " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Синхронизировать фотографии через REST API
    /// </summary>
    private async Task SyncPhotosAsync(List<ReportModel> reports)
    {
        // Missing-photo lists are fetched one report at a time, while the uploads for each list
        // start at once and run alongside the later queries. The semaphore limits them to three,
        // and WhenAll waits for all of them at the end. A failed query skips only that report's
        // photos.
        _photoUploadCount = 0;
        _totalPhotosToUpload = 0;

        var uploadTasks = new List<Task>();

        foreach (var report in reports)
        {
            try
            {
                // Получаем список отсутствующих фото
                var missingPhotos = await _hubConnection.InvokeAsync<List<FieldIdWithString>>(
                    "GetMissingPhotos",
                    report.UniqueId,
                    _cancellationTokenSource.Token);

                if (!missingPhotos.Any()) continue;

                // The total grows as reports are queried. Two reports with 2 and 3 missing photos
                // raise progress with totals of 2 and then 5, while the uploaded count climbs
                // separately.
                _totalPhotosToUpload += missingPhotos.Count;
                RaiseSyncProgress();

                foreach (var photoInfo in missingPhotos)
                {
                    var task = UploadPhotoAsync(report, photoInfo);
                    uploadTasks.Add(task);
                }
            }
            catch (Exception ex)
            {
                _logger.LogDebug("Error syncing photos for report " + report.UniqueId + ": " + ex.Message);
            }
        }

        // Ждём загрузки всех фото
        if (uploadTasks.Any())
        {
            await Task.WhenAll(uploadTasks);
        }
    }

    /// <summary>
    /// Загрузить фото на сервер через REST API
    /// </summary>
    private async Task UploadPhotoAsync(ReportModel report, FieldIdWithString photoInfo)
    {
        // The wait is outside the try block, so a cancellation propagates through WhenAll and ends
        // the pass, and no Release runs for a slot that was never taken.
        await _photoUploadSemaphore.WaitAsync(_cancellationTokenSource.Token);

        try
        {
            // The server-supplied field id and file name become a subfolder and file name under
            // the report's folder. A name whose ".." segments resolve above that folder is
            // skipped.
            var photosFolder = fileWorker.GetReportPhotosFolder(report.UniqueId);
            var photoPath = Path.Combine(
                photosFolder,
                $"{photoInfo.FieldId}/{photoInfo.Str}");

            if (!IsInsideFolder(photosFolder, photoPath))
            {
                _logger.LogDebug("Photo path outside report folder: " + photoPath);
                return;
            }

            if (!File.Exists(photoPath))
            {
                _logger.LogDebug("Photo not found: " + photoPath);
                return;
            }

            // Подготовка multipart/form-data для загрузки
            var httpClient = await authService.GetAuthenticatedHttpClientAsync();
            using (var formData = new MultipartFormDataContent())
            {
                // Читаем файл и добавляем в form data
                var fileBytes = await File.ReadAllBytesAsync(photoPath);
                var fileContent = new ByteArrayContent(fileBytes);
                // Every file is labelled image/jpeg, whatever its extension.
                fileContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");

                formData.Add(fileContent, "File", photoInfo.Str);
                formData.Add(new StringContent(report.UniqueId), "UniqueId");
                // The form carries the field id as its integer cast, while the hub notification
                // below sends the field id's ToString text.
                formData.Add(new StringContent(((int)photoInfo.FieldId).ToString()), "FieldId");

                var response = await httpClient.PostAsync("api/photos", formData);

                if (response.IsSuccessStatusCode)
                {
                    _logger.LogDebug("Photo uploaded: " + photoInfo.Str);

                    // Уведомляем через SignalR
                    await _hubConnection.SendAsync(
                        "NotifyPhotoUploaded",
                        report.UniqueId,
                        photoInfo.FieldId.ToString(),
                        photoInfo.Str);

                    // Up to three uploads can finish at once, so the count is incremented
                    // atomically. Progress events may therefore be raised from several thread-pool
                    // threads.
                    Interlocked.Increment(ref _photoUploadCount);
                    RaiseSyncProgress();
                }
                else
                {
                    var error = await response.Content.ReadAsStringAsync();
                    _logger.LogDebug("Photo upload failed: " + error);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogDebug("Error uploading photo: " + ex.Message);
        }
        finally
        {
            // Runs on every path after the wait succeeded, including rejected paths and missing
            // files, so the three slots are always returned.
            _photoUploadSemaphore.Release();
        }
    }


    /// <summary>
    /// Both paths are made absolute and ".." segments are resolved. The trailing separator stops
    /// "/data/r1" from matching "/data/r10/a.jpg". An empty folder means the current directory, and
    /// the ordinal comparison is case-sensitive.
    /// </summary>
    private static bool IsInsideFolder(string folder, string path)
    {
        var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
        if (!Path.EndsInDirectorySeparator(basePath))
            basePath += Path.DirectorySeparatorChar;
        var fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(basePath, StringComparison.Ordinal);
    }

    /// <summary>
    /// Получить статус загрузки фотографий для отчёта
    /// </summary>
    /// <param name="reportUniqueId">Unique ID отчёта</param>
    /// <returns>Кортеж (загружено, всего)</returns>
    public async Task<(int uploaded, int total)> GetReportUploadStatusAsync(string reportUniqueId)
    {
        // Returns (-1, -1) when no connection can be established or any step throws.
        // ValidateConnection may start the whole service as a side effect.
        try
        {
            if (!await ValidateConnection()) return(-1, -1);

            var report = await reportsFactory.GetReportById(reportUniqueId);

            // Подсчитываем сколько фото локально
            var folderPath = fileWorker.GetReportPhotosFolder(reportUniqueId);
            int totalPhotos = 0;

            if (Directory.Exists(folderPath))
            {
                // Counts .jpg, .jpeg and .png files in all subfolders, ignoring case; a missing
                // folder counts as zero.
                var photoFiles = Directory.GetFiles(folderPath, "*.*", SearchOption.AllDirectories)
                    .Where(f => f.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) ||
                               f.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase) ||
                               f.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                    .ToList();
                totalPhotos = photoFiles.Count;
            }

            // Получаем список отсутствующих фото с сервера
            var missingPhotos = await _hubConnection.InvokeAsync<List<FieldIdWithString>>(
                "GetMissingPhotos",
                reportUniqueId,
                _cancellationTokenSource?.Token ?? CancellationToken.None);

            // Uploaded means local files minus the server's missing count: 10 local files with 3
            // missing gives (7, 10). A null list is treated as all missing, giving 0 uploaded.
            int uploadedCount = totalPhotos - (missingPhotos?.Count ?? totalPhotos);
            return (uploadedCount, totalPhotos);
        }
        catch (Exception ex)
        {
            _logger.LogDebug("Error getting upload status: " + ex.Message);
            return (-1, -1);
        }
    }

    /// <summary>
    /// Обработчик уведомления об изменении отчёта
    /// </summary>
    private void OnReportChanged(string reportUniqueId, string action)
    {
        // The pass runs on the thread pool without being awaited and without waiting for SyncLoop,
        // so it can run alongside a scheduled pass. Its exceptions stay in the discarded task.
        _logger.LogDebug($"Report changed notification: {reportUniqueId} ({action})");

        // Немедленно запускаем синхронизацию
        _ = Task.Run(async () => await PerformSyncAsync());
    }

    /// <summary>
    /// Обработчик уведомления о загрузке фото
    /// </summary>
    private void OnPhotoUploaded(string reportUniqueId, string fieldId, string fileName)
    {
        // Only logged; no local state changes when another client uploads a photo.
        _logger.LogDebug("Photo uploaded notification: " + fileName + " for report " + reportUniqueId);
    }

    /// <summary>
    /// Вызвать событие прогресса синхронизации
    /// </summary>
    private void RaiseSyncProgress()
    {
        // Reads both counters at the moment of the call, so concurrent uploads may raise events
        // whose counts have already moved on.
        SyncProgressChanged?.Invoke(this, new SyncProgressEventArgs
        {
            PhotosUploaded = _photoUploadCount,
            TotalPhotos = _totalPhotosToUpload
        });
    }

    /// <summary>
    /// Blocks the calling thread until StopAsync finishes, then disposes both semaphores; after
    /// this the service cannot be started again.
    /// </summary>
    public void Dispose()
    {
        StopAsync().Wait();
        _photoUploadSemaphore?.Dispose();
        _hubConnectionLock?.Dispose();
    }
}
