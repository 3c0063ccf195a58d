#region

using System.Text.Json;
using DordeVik.Interfaces;
using DordeVik.Services;
using CaltaLix.Data.Cars;
using CaltaLix.Interfaces;
using Microsoft.Extensions.Logging;

#endregion

namespace DordeVik.Data;

/// <summary>
///     Стартовый список марак/моделей
/// </summary>
public class CarsService
{
    // Параметры сервера
    private const string CarsDataUrl = "https://example.com/cars_data.json"; // URL для загрузки данных
    private const string CarsDataPath = "cars_data.json"; // Путь для сохранения
    private readonly IFileWorker _fileWorker; //  Работа с файлами

    private readonly IServerExchange _serverExchange; // Модуль для обмена с сервером

    // Данные
    private CarsData _data;
    private readonly ILogger<CarsService> _logger;

    public CarsService(IFileWorker fileWorker, LoggingService loggingService, IServerExchange serverExchange)
    {
        _fileWorker = fileWorker;
        _serverExchange = serverExchange;
        // The built-in list is used until Init finds a usable local file or the server replaces
        // it, so GetCarsModels never returns null data.
        _data = new CarsData { Data = Cars.Data };
        _logger = loggingService.CreateLogger<CarsService>();
    }

    /// <summary>
    ///     Возвращает список доступных марок (ключи) и их моделей (значения)
    /// </summary>
    public Dictionary<string, List<string>> GetCarsModels => _data.Data;

    /// <summary>
    ///     Инициализация данных
    /// </summary>
    public async Task Init()
    {
        using var scope = _logger.BeginScope("InitCarsData");

        // Сначала попытка загрузить локальные данные
        var filePath = GetFilePath();

        // A cached file with zero makes, or one that fails to parse, is ignored and the built-in
        // list is used instead.
        if (_fileWorker.FileExists(filePath))
            try
            {
                await using var stream = _fileWorker.GetStream(filePath);
                var localData = await JsonSerializer.DeserializeAsync<CarsData>(stream);
                if (localData?.Data?.Count > 0)
                {
                    _data = localData;

                    // A usable local file ends Init here, so no server refresh starts in this run.
                    return;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error initializing cars data from file. Using default data");
            }

        // Reached only when no usable local file was found; the server download then runs without
        // being awaited, so Init returns before it finishes.
        _data.Data = Cars.Data;

        // Затем фоновая загрузка с сервера
        _ = Task.Run(async () => { await DownloadCarsDataAsync(); });
    }

    /// <summary>
    ///     Возвращает полный путь к файлу с данными
    /// </summary>
    /// <returns></returns>
    private string GetFilePath()
    {
        return Path.Combine(FileWorker.GetValdazoPath(), CarsDataPath);
    }

    /// <summary>
    ///     Загружает данные с сервера, если они есть, полностью заменяет текущие данные и сохраняет в локальный файл
    /// </summary>
    private async Task DownloadCarsDataAsync()
    {
        // The client is created per call and disposed with the response when the call ends.
        using var httpClient = new HttpClient();
        try
        {
            // Загрузка данных с удаленного сервера
            var uri = $"{_serverExchange.UriApi}cars";
            using var response = await httpClient.GetAsync(uri);

            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError("Error while uploading cars data from server, reason: {err}", response.ReasonPhrase);
                return;
            }

            var json = await response.Content.ReadAsStringAsync();

            // Десериализация полученных данных
            var cars = JsonSerializer.Deserialize<CarsData>(json);
            if (cars == null)
            {
                _logger.LogInformation("Cars data is null");
                return;
            }

            // Data may be null in the server payload; the log line tolerates that, but the count
            // check below would throw and land in the catch.
            _logger.LogDebug("Have car data, count: {Count}", cars.Data?.Count);

            // An empty list from the server never overwrites the current data or the cached file.
            if (cars.Data.Count > 0)
            {
                _data = cars;

                // Сохранение в локальный файл
                var filePath = GetFilePath();
                // Null members are skipped and the text is indented, so the cached file is
                // readable and Init can load it next time.
                var jsonWritten = JsonSerializer.Serialize(cars, new JsonSerializerOptions
                {
                    DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
                    WriteIndented = true
                });
                _fileWorker.WriteAllText(filePath, jsonWritten);
                _logger.LogInformation("Cars data updated from remote source");
            }
            else
                _logger.LogInformation("Cars data not updated, count: {Count}", cars.Data.Count);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error uploading cars data from file. Using local data");
        }
    }
}
