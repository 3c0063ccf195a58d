/*
 * Keeps one hash per report in the HashCache table under the key "report_" plus the report's
 * UniqueId, with the UniqueId also stored in Data. UpdateReportHashAsync inserts or updates that
 * row, and only saves when the hash differs. HasReportChangedAsync compares a fresh hash with the
 * stored one. RebuildAllHashesAsync runs the update for each report in turn. All methods share one
 * context, and errors are logged at debug level and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CaltaLix.Models.HashCache;
using CaltaLix.Models.Report;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace DordeVik.Services;

public class ReportHashService
{
    private ApplicationContext _context;
    private readonly Microsoft.Extensions.Logging.ILogger _logger;

    public ReportHashService(ApplicationContext context)
    {
        _context = context;
        // The logger comes from the app-wide LoggingService, not from the constructor arguments.
        _logger = App.GetService<LoggingService>().CreateLogger<ReportHashService>();
    }

    /// <summary>
    /// Обновляет хеш отчета в таблице HashCache
    /// </summary>
    public async Task UpdateReportHashAsync(ReportModel report)
    {
        var hash = report.GetHash();
        var key = $"report_{report.UniqueId}";

        try
        {
            var existing = await _context.HashCache.FirstOrDefaultAsync(h => h.Key == key);

            if (existing != null)
            {
                // An unchanged hash returns before SaveChangesAsync, so no database write happens.
                if (existing.Hash == hash)
                {
                    _logger.LogDebug($"[ReportHash] Отчет {report.UniqueId} не изменился");
                    return;
                }

                existing.Hash = hash;
                existing.UpdatedAt = DateTime.Now;
                _logger.LogDebug($"[ReportHash] Обновлен хеш отчета {report.UniqueId}: {hash}");
            }
            else
            {
                // Data holds the bare UniqueId so GetAllReportHashesAsync can key its dictionary
                // by report id without stripping the prefix.
                _context.HashCache.Add(new HashCacheModel
                {
                    Key = key,
                    Hash = hash,
                    Data = report.UniqueId,
                    CreatedAt = DateTime.Now,
                    UpdatedAt = DateTime.Now
                });
                _logger.LogDebug($"[ReportHash] Создан хеш отчета {report.UniqueId}: {hash}");
            }

            // One save covers either branch. Because the context is shared, any other pending
            // changes tracked by it are written here too.
            await _context.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            _logger.LogDebug($"[ReportHash] Ошибка обновления хеша: {ex.Message}");
            // The failed entry is no longer tracked, so the next save does not retry it.
            _context.ChangeTracker.Clear();
        }
    }

    /// <summary>
    /// Получает хеш отчета из кеша
    /// </summary>
    public async Task<string?> GetReportHashAsync(string uniqueId)
    {
        try
        {
            var key = $"report_{uniqueId}";
            var entry = await _context.HashCache.FirstOrDefaultAsync(h => h.Key == key);
            // A missing row and a failed query both come back as null.
            return entry?.Hash;
        }
        catch (Exception ex)
        {
            _logger.LogDebug($"[ReportHash] Ошибка получения хеша: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Проверяет, изменился ли отчет
    /// </summary>
    public async Task<bool> HasReportChangedAsync(ReportModel report)
    {
        var cachedHash = await GetReportHashAsync(report.UniqueId);

        // No stored hash counts as changed. For example, a report never hashed before, or a lookup
        // that threw, makes this return true.
        if (string.IsNullOrEmpty(cachedHash))
            return true;

        return report.GetHash() != cachedHash;
    }

    /// <summary>
    /// Получает все хеши отчетов из кеша
    /// </summary>
    public async Task<Dictionary<string, string>> GetAllReportHashesAsync()
    {
        try
        {
            // Only rows whose key starts with the report prefix are read. If two rows share a Data
            // value, ToDictionaryAsync throws, and the catch returns an empty dictionary.
            var hashes = await _context.HashCache
                .Where(h => h.Key.StartsWith("report_"))
                .ToDictionaryAsync(h => h.Data, h => h.Hash);

            return hashes;
        }
        catch (Exception ex)
        {
            _logger.LogDebug($"[ReportHash] Ошибка получения всех хешей: {ex.Message}");
            return new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// Удаляет хеш отчета из кеша
    /// </summary>
    public async Task DeleteReportHashAsync(string uniqueId)
    {
        try
        {
            var key = $"report_{uniqueId}";
            var entry = await _context.HashCache.FirstOrDefaultAsync(h => h.Key == key);

            // Deleting an id with no row is a no-op and does not save.
            if (entry != null)
            {
                _context.HashCache.Remove(entry);
                await _context.SaveChangesAsync();
                _logger.LogDebug($"[ReportHash] Удален хеш отчета {uniqueId}");
            }
        }
        catch (Exception ex)
        {
            _logger.LogDebug($"[ReportHash] Ошибка удаления хеша: {ex.Message}");
        }
    }

    /// <summary>
    /// Перестраивает все хеши
    /// </summary>
    public async Task RebuildAllHashesAsync(List<ReportModel> reports)
    {
        try
        {
            _logger.LogDebug($"[ReportHash] Пересчет хешей для {reports.Count} отчетов...");

            // Reports are processed one at a time because a single DbContext cannot run
            // overlapping operations. Each update catches its own errors, so one failure does not
            // stop the loop.
            foreach (var report in reports)
            {
                await UpdateReportHashAsync(report);
            }

            _logger.LogDebug($"[ReportHash] Пересчет завершен");
        }
        catch (Exception ex)
        {
            _logger.LogDebug($"[ReportHash] Ошибка пересчета хешей: {ex.Message}");
        }
    }
}
