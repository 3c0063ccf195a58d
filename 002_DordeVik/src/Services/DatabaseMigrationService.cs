/*
 * Applies Entity Framework Core migrations to the app's database and offers queries about
 * migration state and connectivity, plus a drop-and-rebuild. MigrateDatabaseAsync and DropAll
 * share one SemaphoreSlim and the _isMigrated flag, so a migration and a drop never overlap; the
 * query methods take no lock. Each method opens its own ApplicationContext and disposes it before
 * returning. Failures are logged and swallowed everywhere except the delete step of DropAll, whose
 * exceptions reach the caller.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using CaltaLix.Interfaces;

namespace DordeVik.Services
{
    public class DatabaseMigrationService
    {
        private readonly Microsoft.Extensions.Logging.ILogger _logger;
        private bool _isMigrated = false;
        /// <summary>
        /// A count of one makes this a mutex that can be held across awaits; MigrateDatabaseAsync
        /// and DropAll both wait on it.
        /// </summary>
        private readonly SemaphoreSlim _migrateSemaphore;


        public DatabaseMigrationService(LoggingService loggingService, IFileWorker fileWorker)
        {
            _logger = loggingService.CreateLogger<DatabaseMigrationService>();
            _migrateSemaphore = new SemaphoreSlim(1, 1);
        }
        
        public string DatabasePath { get; private set; }
        
        public async Task MigrateDatabaseAsync()
        {
            // The wait sits outside the try, so the Release in the finally only runs once the
            // semaphore has actually been acquired.
            await _migrateSemaphore.WaitAsync();
            if (_isMigrated)
            {
                _logger.LogDebug("Database already migrated in this session");
            }
            
            try
            {
                _logger.LogInformation("Starting database migration");
                

                
                // Ensure directory exists
                var directory = Path.GetDirectoryName(DatabasePath);
                
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    _logger.LogInformation("Creating database directory: {Directory}", directory);
                    Directory.CreateDirectory(directory);
                }
                
                _logger.LogInformation("Database path: {DbPath}", DatabasePath);
                
                // Create DbContext instance for migration
                await using var context = new ApplicationContext();
                
                // The pending list is read only for logging. MigrateAsync below applies whatever
                // is pending on its own and does nothing when the list is empty.
                var pendingMigrations = (await context.Database.GetPendingMigrationsAsync()).ToList();
                if (pendingMigrations.Any())
                {
                    _logger.LogInformation("Found {Count} pending migrations: {Migrations}", 
                    pendingMigrations.Count, string.Join(", ", pendingMigrations));
                }
                else
                {
                    _logger.LogInformation("No pending migrations found");
                }
                
                // Perform migration
                await context.Database.MigrateAsync();
                
                _logger.LogInformation("Database migration completed successfully");
                // Set only after MigrateAsync returns, so any exception leaves the flag false.
                _isMigrated = true;
            }
            catch (Microsoft.Data.Sqlite.SqliteException ex) when (ex.SqliteErrorCode == 14)
            {
                // Errors with SqliteErrorCode 14 get this open-failure message, and all others
                // fall to the general handler below. Both are swallowed, so the caller's task
                // completes normally and failure has to be detected through CanConnectAsync or
                // GetPendingMigrationsAsync.
                _logger.LogError(ex, "Failed to open database file. Error code: {ErrorCode}, Message: {Message}", 
                    ex.SqliteErrorCode, ex.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to migrate database: {Message}", ex.Message);
            }
            finally
            {                
                _migrateSemaphore.Release();
            }
        }
        
        public async Task<IEnumerable<string>> GetAppliedMigrationsAsync()
        {
            try
            {
               // A fresh context per call keeps this query separate from any migration in
               // progress. Any error yields an empty sequence instead of an exception.
               await using var context = new ApplicationContext();
               
               return await context.Database.GetAppliedMigrationsAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to get applied migrations");
                return Enumerable.Empty<string>();
            }
        }
        
        public async Task<IEnumerable<string>> GetPendingMigrationsAsync()
        {
            try
            {
                
                await using var context = new ApplicationContext();
                
                
                return await context.Database.GetPendingMigrationsAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to get pending migrations");
                return Enumerable.Empty<string>();
            }
        }
        
        public async Task<bool> CanConnectAsync()
        {
            try
            {              
                await using var context = new ApplicationContext();
                
                // Any exception while building the context or connecting is reported as false.
                return  await context.Database.CanConnectAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to connect to database");
                return false;
            }
        }
        
        public async Task DropAll()
        {
            // Takes the same lock as migration so the database is never deleted in the middle of a
            // migration.
            await _migrateSemaphore.WaitAsync();
            try
            {
                await using var context = new ApplicationContext();
                await context.Database.EnsureDeletedAsync();
                // Cleared so the follow-up migration does not see a stale flag.
                _isMigrated = false;
            }
            finally
            {
                _migrateSemaphore.Release();
            }
            
            // The lock is released first because SemaphoreSlim is not reentrant:
            // MigrateDatabaseAsync waits on the same semaphore and would block forever if it were
            // called while this method still held it. Another caller can acquire the lock between
            // the release and this call.
            await MigrateDatabaseAsync();
        }
    }
} 
