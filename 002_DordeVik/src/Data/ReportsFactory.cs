/*
 * Reads and writes reports in the local database, opening one ApplicationContext per operation,
 * and keeps an observable list of report summaries for the UI. GetReports, SaveReportFieldAsync
 * and SaveReportAsync run one at a time through a single semaphore, and the first two start a
 * background recalculation of report hashes. Saves merge fields by FieldId into the stored report,
 * or insert the whole report when its UniqueId is new. Deletion removes the report's folder on
 * disk and only changes the state of its row.
 */
#region

using System.Collections.ObjectModel;
using Microsoft.EntityFrameworkCore;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using DordeVik.Interfaces;
using DordeVik.Services;
using DordeVik.ViewModels;
using Microsoft.Extensions.Logging;
using CaltaLix.Interfaces;

#endregion

namespace DordeVik.Data;

public class ReportsFactory : IReportsFactory
{
    private readonly DatabaseMigrationService _databaseMigrationService;
    private readonly IFileWorker _fileWorker;

    private readonly LoginStorage
        _loginStorage;

    private readonly ILogger _logger;

    /// <summary>
    /// Capacity one, so only one of the methods that wait on it touches the database at a time.
    /// </summary>
    private readonly SemaphoreSlim
        _semaphoreSlimSave;

    public ReportsFactory(IFileWorker fileWorker, LoginStorage loginStorage, DatabaseMigrationService databaseMigrationService)
    {
        _fileWorker = fileWorker;
        _loginStorage = loginStorage;
        _databaseMigrationService = databaseMigrationService;
        _logger = App.GetService<LoggingService>().CreateLogger<ReportsFactory>();

        _semaphoreSlimSave = new SemaphoreSlim(1, 1);

        ReportsViews = [];

        Error = "ok";
    }

    public ObservableCollection<ReportsView> ReportsViews { get; }
    public string Error { get; set; }

    public async Task<List<ReportModel>> GetReports()
    {
        var result = new List<ReportModel>();

        // With no logged-in user the empty list is returned without touching the database, so
        // GetReportById then finds nothing.
        if (_loginStorage.State.User == null)
            return result;
        var currentUserId = _loginStorage.State.User.Id;
        await _semaphoreSlimSave.WaitAsync();
        try
        {
            await using (var db = new ApplicationContext())
            {
                result = await db.Reports
                    .Include(z => z.Fields)
                    .Where(z => z.CreatorId == currentUserId)
                    .ToListAsync();

                // Each hash update starts without being awaited and uses its own context, so it
                // may still be running after this method returns; its failures are only logged.
                foreach (var report in result) UpdateReportHash(report);
            }
        }
        catch (Exception ex)
        {
            // On failure the error is logged and the list keeps whatever was assigned before it,
            // usually still empty, so callers get no exception.
            _logger.LogError(ex, "Error getting reports");
        }
        finally
        {
            _semaphoreSlimSave.Release();
        }

        // The comparer puts the later CreatedDateTime first, so a report created later comes
        // before one created earlier.
        result.Sort((z1, z2) => z1.CreatedDateTime < z2.CreatedDateTime ? 1 : -1);

        return result;
    }

    public async Task UpdateReportViews()
    {
        var reports = await GetReports();

        // When no reports come back, the current summaries are kept rather than cleared.
        if (reports.Count > 0)
        {
            ReportsViews.Clear();
            // Only reports whose Version() equals ReportModel.CurrentVersion get a summary; any
            // others are skipped without notice.
            foreach (var report in reports)
                if (report != null && report.Version() == ReportModel.CurrentVersion)
                {
                    // Model joins the Brand and Model field values with a space; for example,
                    // brand X and model Y give "X Y".
                    var reportView = new ReportsView
                    {
                        State = report.State,
                        UniqueId = report.UniqueId,
                        Date = report.CreatedDateTime.Date.ToString("d"),
                        Model = report[FieldId.Brand] + " " + report[FieldId.Model]
                    };

                    ReportsViews.Add(reportView);
                }
        }
    }

    public async Task<ReportModel> GetReportById(string uid)
    {
        var reports = await GetReports();
        // First throws InvalidOperationException when no report of the current user has this uid,
        // so callers must already know that it exists.
        return reports.First(z => z.UniqueId == uid);
    }

    public async Task DropAll()
    {
        // The database is wiped by the migration service first, and the summaries are cleared
        // afterwards so the UI no longer lists removed reports.
        await _databaseMigrationService.DropAll();
        ReportsViews.Clear();
    }

    /// <summary>
    ///     Сохраняет поле в отчете, если отчет отсутствует в базе - создаёт
    /// </summary>
    /// <param name="report"></param>
    /// <param name="field"></param>
    public async Task SaveReportFieldAsync(ReportModel report, FieldModel field)
    {
        await _semaphoreSlimSave.WaitAsync();
        try
        {
            await using var db = new ApplicationContext();

            // An existing report only gets this one field updated or appended by FieldId. A new
            // report is inserted with its own Fields, and the field argument is not used in that
            // branch, so it must already be part of report.Fields to be stored.
            if (db.Reports.Any(z => z.UniqueId == report.UniqueId))
            {
                var thisReport = await db.Reports.Include(z => z.Fields)
                    .FirstAsync(z => z.UniqueId == report.UniqueId);

                if (thisReport.Fields.Any(z => z.FieldId == field.FieldId))
                {
                    thisReport.Fields.First(z => z.FieldId == field.FieldId).Value = field.Value;
                }
                else
                {
                    // добавляем поле в отчёт
                    thisReport.Fields.Add(field);
                }
            }
            else
            {
                await db.Reports.AddAsync(report);
            }

            await db.SaveChangesAsync();

            // The hash is refreshed only after the change is committed.
            UpdateReportHash(report);
        }
        finally
        {
            // Runs even when saving throws, so listeners are notified and the semaphore is freed;
            // the exception then reaches the caller.
            report.OnReportChanged();
            _semaphoreSlimSave.Release();
        }
    }

    /// <summary>
    ///     Сохраняет отчет, если отчет отсутствует в базе - создаёт
    /// </summary>
    /// <param name="report"></param>
    public async Task SaveReportAsync(ReportModel report)
    {
        await _semaphoreSlimSave.WaitAsync();
        try
        {
            // Creates the report's folder and its Photo subfolder under the reports path before
            // the database is touched.
            var reportPath = Path.Combine(_fileWorker.GetReportsPath(), report.UniqueId + "/");
            _fileWorker.DirectoryCreate(reportPath);

            reportPath = Path.Combine(reportPath, "Photo/");
            _fileWorker.DirectoryCreate(reportPath);

            await using (var db = new ApplicationContext())
            {
                // For a stored report the scalar properties are overwritten and fields are merged
                // by FieldId. Matching fields take the new value, missing ones are appended, and
                // stored fields absent from report.Fields stay unchanged.
                if (db.Reports.Any(z => z.UniqueId == report.UniqueId))
                {
                    var thisReport = await db.Reports.Include(z => z.Fields)
                        .FirstAsync(z => z.UniqueId == report.UniqueId);

                    thisReport.CreatorId = report.CreatorId;
                    thisReport.CreatedDateTime = report.CreatedDateTime;
                    thisReport.ReportType = report.ReportType;
                    thisReport.State = report.State;

                    foreach (var field in report.Fields)
                    {
                        if (thisReport.Fields.Any(z => z.FieldId == field.FieldId))
                        {
                            thisReport.Fields.First(z => z.FieldId == field.FieldId).Value = field.Value;
                        }
                        else
                        {
                            // добавляем поле в отчёт
                            thisReport.Fields.Add(field);
                        }
                    }
                }
                else
                {
                    await db.Reports.AddAsync(report);
                }

                await db.SaveChangesAsync();
            }
        }
        finally
        {
            report.OnReportChanged();
            _semaphoreSlimSave.Release();
        }
    }

    public string GetReportFolder(ReportModel report)
    {
        // This is the same folder path that SaveReportAsync creates, and it ends in a separator.
        return Path.Combine(_fileWorker.GetReportsPath(), report.UniqueId + "/");
    }

    public async Task DeleteReport(string uniqueId)
    {
        var path = _fileWorker.GetReportsPath() + uniqueId + "/";
        // The folder is deleted only when it is present, so a report without a folder still gets
        // its state changed below.
        if (_fileWorker.DirectoryExists(path))
            _fileWorker.DirectoryDelete(path);

        // The report row is kept and only marked Removed; this method does not take the save
        // semaphore.
        await using (var db = new ApplicationContext())
        {
            var thisReport = await db.Reports.FirstOrDefaultAsync(z => z.UniqueId == uniqueId);
            // An unknown uniqueId is ignored without error.
            if (thisReport != null)
            {
                thisReport.State = ReportState.Removed;
                await db.SaveChangesAsync();
            }
        }
    }

    /// <summary>
    /// Обновляет хеш отчета в базе данных
    /// </summary>
    private void UpdateReportHash(ReportModel reportModel)
    {
        // The caller does not wait for the hash, and UpdateReportHashAsync catches its own errors.
        _ = UpdateReportHashAsync(reportModel);
    }

    /// <summary>
    /// Обновляет хеш отчета в базе данных
    /// </summary>
    private async Task UpdateReportHashAsync(ReportModel reportModel)
    {
        try
        {
            await using var db = new ApplicationContext();
            // Each hash call gets a fresh context and ReportHashService and does not wait on the
            // save semaphore.
            var hashService = new ReportHashService(db);
            await hashService.UpdateReportHashAsync(reportModel);
        }
        catch (Exception ex)
        {
            _logger.LogDebug("[ReportsFactory] Ошибка обновления хеша: " + ex.Message);
        }
    }

    /// <summary>
    /// Получает хеш отчета по UniqueId
    /// </summary>
    public async Task<string?> GetReportHashAsync(string uniqueId)
    {
        try
        {
            await using var db = new ApplicationContext();
            var hashService = new ReportHashService(db);
            return await hashService.GetReportHashAsync(uniqueId);
        }
        catch (Exception ex)
        {
            _logger.LogDebug("[ReportsFactory] Ошибка получения хеша: " + ex.Message);
            // Errors are logged at debug level and returned as null instead of an exception.
            return null;
        }
    }

    /// <summary>
    /// Проверяет, изменился ли отчет (сравнивает хеши)
    /// </summary>
    public async Task<bool> HasReportChangedAsync(ReportModel report)
    {
        try
        {
            await using var db = new ApplicationContext();
            var hashService = new ReportHashService(db);
            return await hashService.HasReportChangedAsync(report);
        }
        catch (Exception ex)
        {
            _logger.LogDebug("[ReportsFactory] Ошибка проверки изменений: " + ex.Message);
            return true; // В случае ошибки считаем что отчет изменился для безопасности
        }
    }

    /// <summary>
    /// Получает хеши всех отчетов одним запросом
    /// </summary>
    public async Task<Dictionary<string, string>> GetAllReportHashesAsync()
    {
        try
        {
            await using var db = new ApplicationContext();
            var hashService = new ReportHashService(db);
            return await hashService.GetAllReportHashesAsync();
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "[ReportsFactory] Ошибка получения всех хешей");
            // An error gives an empty map, so to the caller every report then looks as if it has
            // no stored hash.
            return new Dictionary<string, string>();
        }
    }
}
