/*
 * Loads, creates, updates and deletes time-reporting rows in a local SQLite store and wraps them
 * in TimeReportingItemViewModel instances built through the MvvmCross view model loader. Each
 * database access runs inside a callback passed to the database wrapper's RunInSQLiteContextAsync.
 * A row belongs to an employee detail when its EmployeeDetailId equals that detail's RowId. Rows
 * from other employee details of the same person, on reports with the same date, user and domain,
 * can also be loaded separately. The owning report's transmitted flag is exposed as the read-only
 * status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.ViewModels;
using SQLite;
using PelnoRio.Core.Models.API.TimeReporting;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.Services.Pickers;
using PelnoRio.Core.Services.Storage;
using PelnoRio.Core.ViewModels.Reports;

namespace PelnoRio.Core.Services.Reports
{
    /// <summary>
    /// Keeps every member of the class from being stripped when the app is linked.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class TimeReportingService : ITimeReportingService
    {
        #region Private fields/properties
        private readonly ISQLiteDatabase _database;

        private readonly IPickerService _pickerService;

        private readonly IMvxViewModelLoader _viewModelLoader;
        #endregion

        #region Constructors
        public TimeReportingService(
            ISQLiteDatabase database,
            IPickerService pickerService,
            IMvxViewModelLoader viewModelLoader)
        {
            _database = database;
            _pickerService = pickerService;
            _viewModelLoader = viewModelLoader;
        }
        #endregion

        #region ITimeReportingService implementation
        public Task<IList<TimeReportingItemViewModel>> GetTimeReportingDataAsync(ReportEmployeeDetailModel employeeDetailModel)
        {
            return _database.RunInSQLiteContextAsync<IList<TimeReportingItemViewModel>>(async sqlite =>
            {
                var employeeDataId = employeeDetailModel.RowId;

                var data = await sqlite.Table<TimeReportingModel>()
                    .Where(next => next.EmployeeDetailId == employeeDataId)
                    .ToListAsync();

                // The query result is materialised first, then each row is wrapped in its own view
                // model, with null passed for the loader's remaining two arguments.
                return data
                    .Select(next => (TimeReportingItemViewModel)_viewModelLoader.LoadViewModel(
                        new MvxViewModelRequest<TimeReportingItemViewModel>(),
                        new TimeReportingItemViewModel.InData(next),
                        null, null))
                    .ToList();
            });
        }

        public Task<bool> DeleteTimeReportingDataAsync(ReportEmployeeDetailModel employeeDetailModel)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                var employeeDataId = employeeDetailModel.RowId;

                var data = await sqlite.Table<TimeReportingModel>()
                    .Where(next => next.EmployeeDetailId == employeeDataId)
                    .ToListAsync();

                // Starts true, so an employee detail with no rows reports success.
                var result = true;

                foreach (var next in data)
                {
                    // Each DeleteAsync is awaited before the result is combined, so a failed
                    // delete does not stop the later ones. For three rows where the second delete
                    // returns 0, all three deletes still run and the method returns false.
                    var oldResult = result;
                    var count = await sqlite.DeleteAsync(next);
                    result = oldResult && count == 1;
                }

                return result;
            });
        }

        public async Task<TimeReportingItemViewModel> CreateNewTimeReportingItemAsync(ReportEmployeeDetailModel employeeDetailModel)
        {
            // Wage types are fetched before entering the database context. If the call fails, an
            // empty sequence is used and the new row keeps its default wage type fields.
            var wageTypesResult = await _pickerService.GetWageTypesAsync(false);

            var wageTypes = !wageTypesResult.IsOk
                ? Enumerable.Empty<WageTypeResponseModel>()
                : wageTypesResult.Data.Select(next => next.Model).ToList();

            return await _database.RunInSQLiteContextAsync(async sqlite =>
            {
                var rvalue = new TimeReportingModel
                {
                    SeldenorUserId = _database.DatabaseUserId,
                    SeldenorDomain = _database.DatabaseDomain,
                    EmployeeDetailId = employeeDetailModel.RowId
                };

                // The first row for an employee detail starts at 7 hours, that is 07:00.
                if (await sqlite.Table<TimeReportingModel>()
                        .Where(next => next.EmployeeDetailId == employeeDetailModel.RowId)
                        .CountAsync() == 0)
                {
                    rvalue.From = TimeSpan.FromHours(7);
                }
                else
                {
                    // Otherwise the row with the highest RowId is treated as the previous one, and
                    // the new row starts where it ended. For example, a previous To of 12:30 gives
                    // a new From of 12:30.
                    var prevItem = await sqlite.Table<TimeReportingModel>()
                        .Where(next => next.EmployeeDetailId == employeeDetailModel.RowId)
                        .OrderByDescending(next => next.RowId)
                        .Take(1)
                        .FirstAsync();

                    rvalue.From = prevItem.To;
                }

                // Picks the first wage type whose Lsta equals the employee detail's LstaPers.
                var wageType = wageTypes
                    .Where(next => next.Lsta == employeeDetailModel.LstaPers)
                    .FirstOrDefault();

                if (wageType != null)
                {
                    rvalue.WageType = wageType.Lsta;
                    rvalue.WageTypeTitle = wageType.Title;
                    rvalue.WageTypeGroup = wageType.Group;
                }

                // The row is stored before it is wrapped, so the returned view model refers to a
                // persisted row.
                await sqlite.InsertAsync(rvalue);

                return (TimeReportingItemViewModel)_viewModelLoader.LoadViewModel(
                    new MvxViewModelRequest<TimeReportingItemViewModel>(),
                    new TimeReportingItemViewModel.InData(rvalue),
                    null, null);
            });
        }

        public Task<bool> DeleteTimeReportingItemAsync(TimeReportingModel item)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                // Succeeds only when exactly one row was removed.
                return await sqlite.DeleteAsync(item) == 1;
            });
        }

        public Task<bool> UpdateTimeReportingItemAsync(TimeReportingModel item)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                // Succeeds only when exactly one row was changed.
                return await sqlite.UpdateAsync(item) == 1;
            });
        }

        public Task<IList<TimeReportingItemViewModel>> GetForeignTimeReportingDataAsync(ReportEmployeeDetailModel employeeDetailModel)
        {
            return _database.RunInSQLiteContextAsync<IList<TimeReportingItemViewModel>>(async sqlite =>
            {
                // FirstAsync expects a report whose Guid matches the detail's ReportGuid.
                var report = await sqlite.Table<ReportModel>().Where(next => next.Guid == employeeDetailModel.ReportGuid).Take(1).FirstAsync();

                // Gathers every report with the same date, user id and domain, including the
                // current report itself.
                var nextReportsForDay = await sqlite.Table<ReportModel>()
                    .Where(next => next.Date == report.Date && next.SeldenorUserId == report.SeldenorUserId && next.SeldenorDomain == report.SeldenorDomain)
                    .ToListAsync();

                var nextEmployeeDetails = new List<ReportEmployeeDetailModel>();

                foreach (var nextReportsForDate in nextReportsForDay)
                {
                    // Keeps details of the same person (matched by InrPers) and drops the detail
                    // passed in by its RowId. Other details of the same person on the current
                    // report are therefore still included.
                    var nextEmployeesDetailsForDate = await sqlite.Table<ReportEmployeeDetailModel>()
                        .Where(next =>
                            next.ReportGuid == nextReportsForDate.Guid
                            && next.InrPers == employeeDetailModel.InrPers
                            && next.RowId != employeeDetailModel.RowId).ToListAsync();

                    nextEmployeeDetails.AddRange(nextEmployeesDetailsForDate);
                }

                var data = new List<TimeReportingModel>();

                // Issues one query per collected employee detail and concatenates the rows.
                foreach (var nextEmployeeDetailModel in nextEmployeeDetails)
                {
                    var nextData = await sqlite.Table<TimeReportingModel>()
                        .Where(next => next.EmployeeDetailId == nextEmployeeDetailModel.RowId)
                        .ToListAsync();

                    data.AddRange(nextData);
                }

                // Only rows whose IsCompleted returns true are wrapped. Unlike the other loaders,
                // these view models get true as the second InData argument.
                return data
                    .Where(next => next.IsCompleted())
                    .Select(next => (TimeReportingItemViewModel)_viewModelLoader.LoadViewModel(
                        new MvxViewModelRequest<TimeReportingItemViewModel>(),
                        new TimeReportingItemViewModel.InData(next, true),
                        null, null))
                    .ToList();
            });
        }

        public Task<bool> GetReadOnlyStatusAsync(ReportEmployeeDetailModel employeeDetailModel)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                // Looks up the report owning the employee detail and returns its IsTransmitted
                // flag as the read-only status.
                var report = await sqlite.Table<ReportModel>().Where(next => next.Guid == employeeDetailModel.ReportGuid).Take(1).FirstAsync();

                return report.IsTransmitted;
            });
        }
        #endregion
    }
}
