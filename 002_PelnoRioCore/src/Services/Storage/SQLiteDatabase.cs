/*
 * Keeps one lazily opened SQLite connection to a local file and runs database operations through
 * it one at a time. Both RunInSQLiteContextAsync overloads and CloseAsync take the same
 * single-slot semaphore, so opening, the caller's operation and closing never overlap. InitAsync
 * opens the file on first use, brings its stored schema version up to DATABASE_VERSION and then
 * makes sure each model table exists; a failure leaves the connection null so the next call starts
 * again. Errors inside an operation are logged and reported instead of being thrown to the caller.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.Favorites;
using PelnoRio.Core.Models.Reports;
using SQLite;

namespace PelnoRio.Core.Services.Storage
{
    [MvvmCross.PreserveAttribute(AllMembers = true)]
    public class SQLiteDatabase : ISQLiteDatabase
    {
        #region Constants

        /// <summary>
        /// Schema version written to SQLite's user_version after upgrading; UpgradeIfNecessaryAsync
        /// compares the stored value with it to decide whether a migration is needed.
        /// </summary>
        const int DATABASE_VERSION = 1;
        /// <summary>
        /// File name passed to the local storage adapter, which resolves it to the full path that
        /// InitAsync opens.
        /// </summary>
        const string DatabaseName = "localstore.sqlite";

        #endregion

        #region Data

        /// <summary>
        /// Null until InitAsync succeeds, and null again after CloseAsync or a failed
        /// initialisation; it is only read or replaced while _semaphore is held.
        /// </summary>
        SQLiteAsyncConnection _sqliteConnection;

        readonly ISettingsAdapter _settingsAdapter;
        readonly ILocalFileStorageAdapter _localStorageAdapter;
        /// <summary>
        /// Created with a count of 1, so it works as an async lock around initialisation, every
        /// operation and closing.
        /// </summary>
        readonly SemaphoreSlim _semaphore;
        readonly IExceptionReporterAdapter _exceptionReporterAdapter;
        readonly ILogger<SQLiteDatabase> _log;

        #endregion

        #region Constructor

        public SQLiteDatabase(ISettingsAdapter settingsAdapter,
                              ILocalFileStorageAdapter localStorageAdapter,
                              IExceptionReporterAdapter exceptionReporterAdapter,
                              ILogger<SQLiteDatabase> log)
        {
            _settingsAdapter = settingsAdapter;
            _localStorageAdapter = localStorageAdapter;
            _exceptionReporterAdapter = exceptionReporterAdapter;
            _log = log;

            _semaphore = new SemaphoreSlim(1);
        }

        #endregion

        #region ISQLiteDatabase

        /// <summary>
        /// Both properties read the current settings on every access instead of capturing them at
        /// construction.
        /// </summary>
        public string DatabaseUserId { get => _settingsAdapter.UserId; }

        public string DatabaseDomain { get => _settingsAdapter.SeldenorDomain; }

        /// <summary>
        /// Runs operation on a thread-pool task under the lock, opening the connection first if
        /// needed. Any exception from initialising or from the operation is logged and passed to
        /// the exception reporter, and the returned task still completes normally, so callers
        /// cannot tell success from failure. tag defaults to the calling member's name and only
        /// labels the log and report entries.
        /// </summary>
        public Task RunInSQLiteContextAsync(Func<SQLiteAsyncConnection, Task> operation,
                                            [CallerMemberName] string tag = "")
        {
            return Task.Run(async () => {
                try
                {
                    // Held until the finally block, so a long operation delays every other
                    // database call queued behind it.
                    await _semaphore.WaitAsync();

                    _log.LogDebug("RunInSQLiteContextAsync: " + tag);

                    // Called under the lock so that concurrent first calls cannot open two
                    // connections.
                    await InitAsync();

                    await operation(_sqliteConnection);
                }
                catch (Exception e)
                {
                    _log.LogError(e, "{0} failed", "RunInSQLiteContextAsync");

                    _exceptionReporterAdapter.Log(e, "SQLiteDatabase", tag);
                }
                finally
                {
                    _semaphore.Release();
                }
            });
        }

        /// <summary>
        /// Same flow as the overload above, but it yields the operation's result. When anything
        /// throws, the exception is swallowed and the task completes with default(T), for example
        /// null for a reference type or 0 for int.
        /// </summary>
        public Task<T> RunInSQLiteContextAsync<T>(Func<SQLiteAsyncConnection, Task<T>> operation,
                                                  [CallerMemberName] string tag = "")
        {
            return Task.Run(async () => {
                try
                {
                    await _semaphore.WaitAsync();

                    _log.LogDebug("RunInSQLiteContextAsync: " + tag);

                    await InitAsync();

                    return await operation(_sqliteConnection);
                }
                catch (Exception e)
                {
                    _log.LogError(e, "{0} failed", "RunInSQLiteContextAsync");

                    _exceptionReporterAdapter.Log(e, "SQLiteDatabase", tag);
                }
                finally
                {
                    _semaphore.Release();
                }

                // Reached only after the catch block, because a successful operation returns from
                // inside the try.
                return default(T);
            });
        }

        /// <summary>
        /// Closes the connection under the same lock, so it cannot close while an operation is
        /// running; when nothing is open it only releases the lock. The next
        /// RunInSQLiteContextAsync reopens the database through InitAsync.
        /// </summary>
        public async Task CloseAsync()
        {
            try
            {
                await _semaphore.WaitAsync();

                if (_sqliteConnection == null)
                    return;
                    
                await _sqliteConnection.CloseAsync();

                // Cleared so that a later InitAsync creates a new connection instead of returning
                // early with the closed one.
                _sqliteConnection = null;

                // Clears sqlite-net's shared connection pool so the next SQLiteAsyncConnection for
                // this path opens a new underlying connection.
                SQLiteAsyncConnection.ResetPool();
            }
            catch (Exception e)
            {
                _log.LogError(e, "{0} failed", "CloseAsync");

                _exceptionReporterAdapter.Log(e, "SQLiteDatabase", "CloseAsync");
            }
            finally
            {
                _semaphore.Release();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Opens and prepares the connection only when none exists, and callers must hold
        /// _semaphore. The version upgrade runs before the CreateTableAsync calls, so the migration
        /// sees the tables as the older version left them; the later calls then make sure every
        /// model table exists.
        /// </summary>
        async Task InitAsync()
        {
            if (_sqliteConnection != null)
                return;

            try
            {
                var filePath = await _localStorageAdapter.GetLocalFilePathAsync(DatabaseName);

                _log.LogDebug("SQLite database is saved on {0}", filePath);

                // ReadWrite with Create opens the file or creates it if it is absent, FullMutex
                // opens it in serialized threading mode, and true stores DateTime values as ticks.
                _sqliteConnection = new SQLiteAsyncConnection(filePath,
                                                              SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex,
                                                              true);

                await UpgradeIfNecessaryAsync();

                await _sqliteConnection.CreateTableAsync<ReportModel>();
                await _sqliteConnection.CreateTableAsync<ReportEmployeeDetailModel>();
                await _sqliteConnection.CreateTableAsync<UserFavoriteModel>();
                await _sqliteConnection.CreateTableAsync<ReportMaterialDetailModel>();
                await _sqliteConnection.CreateTableAsync<ReportAttachmentModel>();
                await _sqliteConnection.CreateTableAsync<TimeReportingModel>();
                await _sqliteConnection.CreateTableAsync<ActivityChecklistItemModel>();
            }
            catch (Exception)
            {
                // Closes and clears a half-initialised connection before rethrowing, so the
                // caller's catch reports the error and the next call retries from the start
                // instead of using a connection whose tables may not exist.
                if (_sqliteConnection != null)
                {
                    await _sqliteConnection.CloseAsync();
                    _sqliteConnection = null;
                }

                throw;
            }
        }

        /// <summary>
        /// Reads user_version, which SQLite reports as 0 for a new file. Version 0 triggers the
        /// 0-to-1 migration, which does nothing when neither report table exists yet. After that
        /// the stored version is set to DATABASE_VERSION, so later opens return at the first check.
        /// </summary>
        async Task UpgradeIfNecessaryAsync()
        {
            var dbVersion = await _sqliteConnection.GetVersionAsync();

            if (dbVersion == DATABASE_VERSION)
                return;

            if (dbVersion == 0)
                await UpgradeFrom0To1Async();

            await _sqliteConnection.SetVersionAsync(DATABASE_VERSION);
        }

        /// <summary>
        /// Resolves the column name of T's property through its Column attribute, falling back to
        /// the property name.
        /// </summary>
        static string GetColumnName<T>(string typeProperty)
        {
            return SQLiteExtensions.GetColumnName(typeof(T).GetProperty(typeProperty));
        }

        /// <summary>
        /// Rebuilds the report and employee detail tables of an existing version-0 file so they
        /// match the current model mapping. Each table that has columns is renamed to a _tmp name,
        /// recreated from its model, and refilled by copying only the listed columns, so any column
        /// new in the model gets its default. Everything runs in one transaction, so a failure
        /// rolls back both tables.
        /// </summary>
        async Task UpgradeFrom0To1Async()
        {
            var reportModelTableName = SQLiteExtensions.GetTableName(typeof(ReportModel));
            var reportModelTableInfo = await _sqliteConnection.GetTableInfoAsync(reportModelTableName);

            var reportEmployeeDetailTableName = SQLiteExtensions.GetTableName(typeof(ReportEmployeeDetailModel));
            var reportEmployeeDetailTableInfo = await _sqliteConnection.GetTableInfoAsync(reportEmployeeDetailTableName);

            // Table info is empty when the table does not exist, as in a brand-new file, and then
            // there is nothing to migrate.
            var migrateReportModelTable = reportModelTableInfo != null && reportModelTableInfo.Any();
            var migrateReportEmployeeDetailTable = reportEmployeeDetailTableInfo != null && reportEmployeeDetailTableInfo.Any();

            if (!migrateReportModelTable && !migrateReportEmployeeDetailTable)
                return;

            await _sqliteConnection.RunInTransactionAsync(sqlite => {

                if (migrateReportModelTable)
                {
                    // The same list serves as both target and source columns, so every listed
                    // column must exist in the old table and in the new model.
                    var columns =
                        GetColumnName<ReportModel>(nameof(ReportModel.MachineInvNo)) + ", " +
                        GetColumnName<ReportModel>(nameof(ReportModel.MachineText)) + ", " +
                        GetColumnName<ReportModel>(nameof(ReportModel.Date)) + ", " +
                        GetColumnName<ReportModel>(nameof(ReportModel.Activity)) + ", " +
                        GetColumnName<ReportModel>(nameof(ReportModel.Text)) + ", " +
                        GetColumnName<ReportModel>(nameof(ReportModel.Place)) + ", " +
                        GetColumnName<ReportModel>(nameof(ReportModel.ConstructionSite)) + ", " +
                        GetColumnName<ReportModel>(nameof(ReportModel.ConstructionSiteDescription)) + ", " +
                        GetColumnName<ReportModel>(nameof(ReportModel.Guid)) + ", " +
                        GetColumnName<ReportModel>(nameof(ReportModel.IsTransmitted)) + ", " +
                        GetColumnName<ReportModel>(nameof(ReportModel.Status)) + ", " +
                        GetColumnName<ReportModel>(nameof(ReportModel.ValueH)) + ", " +
                        GetColumnName<ReportModel>(nameof(ReportModel.ValueKm)) + ", " +
                        GetColumnName<ReportModel>(nameof(ReportModel.MaintenanceGuid)) + ", " +
                        GetColumnName<ReportModel>(nameof(ReportModel.SeldenorUserId)) + ", " +
                        GetColumnName<ReportModel>(nameof(ReportModel.SeldenorDomain));

                    sqlite.Execute($"ALTER TABLE {reportModelTableName} RENAME TO {reportModelTableName}_tmp;");
                    sqlite.CreateTable<ReportModel>();
                    sqlite.Execute($"INSERT INTO {reportModelTableName}({columns}) SELECT {columns} FROM {reportModelTableName}_tmp;");
                }

                if (migrateReportEmployeeDetailTable)
                {
                    var columns =
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.RowId)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.InrPers)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.BezPers)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.LstaPers)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.AnsPers)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.KarPers)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.GKarPers)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.KstPers)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.InrFunk)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.BezFunk)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.AnsFunk)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.KarFunk)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.GKarFunk)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.KstFunk)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.Me)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.Std)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.ReportGuid)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.SeldenorUserId)) + ", " +
                        GetColumnName<ReportEmployeeDetailModel>(nameof(ReportEmployeeDetailModel.SeldenorDomain));

                    sqlite.Execute($"ALTER TABLE {reportEmployeeDetailTableName} RENAME TO {reportEmployeeDetailTableName}_tmp;");
                    sqlite.CreateTable<ReportEmployeeDetailModel>();
                    sqlite.Execute($"INSERT INTO {reportEmployeeDetailTableName}({columns}) SELECT {columns} FROM {reportEmployeeDetailTableName}_tmp;");
                    // Removes the renamed copy once its rows are in the recreated table.
                    sqlite.Execute($"DROP TABLE {reportEmployeeDetailTableName}_tmp;");
                }
            });
        }

        #endregion
    }
}
