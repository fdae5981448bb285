/*
 * Stores and loads time-and-material reports in a local SQLite database and turns their rows into
 * MvvmCross item view models. Report, employee-detail and material rows are stamped with the
 * database's current user id and domain, and most queries filter on them together with the
 * ReportGuid that links detail rows to their report. Every database step runs as a lambda handed
 * to RunInSQLiteContextAsync along with the calling method's name, and the private helpers reuse
 * the connection that lambda receives. The helpers work out the editor mode, whether complete time
 * entries exist and the summed working duration; these decide how profession items are built and
 * whether the time recording dialog may open. Deletes of employee rows first go through the time
 * reporting service and stop there if it fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.ViewModels;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.API.Employees;
using PelnoRio.Core.Models.API.Professions;
using PelnoRio.Core.Models.API.TimeReporting;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.Services.API;
using PelnoRio.Core.Services.Pickers;
using PelnoRio.Core.Services.Storage;
using PelnoRio.Core.ViewModels.Reports;

namespace PelnoRio.Core.Services.Reports
{
    [Preserve(AllMembers = true)]
    public class ReportsService : IReportsService
    {
        private readonly ITimeReportingService _timeReportingService;
        private readonly IPickerService _pickerService;
        private readonly ISeldenorDomainService _domainService;
        private readonly ISQLiteDatabase _database;
        private readonly ISettingsAdapter _settingsAdapter;
        /// <summary>
        /// Builds item view models from a request plus a parameter object; every view model this
        /// class returns comes from here and is cast to the requested type.
        /// </summary>
        private readonly IMvxViewModelLoader _viewModelLoader;

        public ReportsService(ITimeReportingService timeReportingService, IPickerService pickerService, ISeldenorDomainService domainService, ISQLiteDatabase database, ISettingsAdapter settingsAdapter, IMvxViewModelLoader viewModelLoader)
        {
            _timeReportingService = timeReportingService;
            _pickerService = pickerService;
            _domainService = domainService;
            _database = database;
            _settingsAdapter = settingsAdapter;
            _viewModelLoader = viewModelLoader;
        }

        /// <summary>
        /// Inserts a blank report for the current user and domain, prefilled with the default
        /// construction site from settings, and returns it; the caller receives null instead of a
        /// report when the insert does not report exactly one added row.
        /// </summary>
        public Task<ReportModel> CreateEmptyAsync(Guid maintenanceGuid = default(Guid))
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                // The settings value is a pair, deconstructed into the site number and the site
                // description stored on the report.
                var (constructionSiteNumber, constructionSiteNuméro) = _settingsAdapter.DefaultConstructionSite;

                var reportModel = new ReportModel
                {
                    Guid = Guid.NewGuid(),
                    MaintenanceGuid = maintenanceGuid,
                    SeldenorUserId = _database.DatabaseUserId,
                    SeldenorDomain = _database.DatabaseDomain,
                    ConstructionSite = constructionSiteNumber,
                    ConstructionSiteDescription = constructionSiteNuméro
                };

                // sqlite-net InsertAsync returns the number of rows added, so anything other than
                // 1 counts as failure.
                var saved = await sqlite.InsertAsync(reportModel) == 1;
                return saved ? reportModel : null;
            }, nameof(CreateEmptyAsync));
        }

        /// <summary>
        /// Writes every column of the given report back to its row; true only when exactly one row
        /// was updated, so a report that was never inserted yields false.
        /// </summary>
        public Task<bool> UpdateAsync(ReportModel reportModel)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                return await sqlite.UpdateAsync(reportModel) == 1;
            }, nameof(UpdateAsync));
        }

        /// <summary>
        /// Removes a report and everything linked to it through ReportGuid, in a fixed order: time
        /// reporting data for each employee row first, then the employee, material and checklist
        /// rows, then the report itself.
        /// </summary>
        public async Task<bool> DeleteAsync(ReportModel reportModel)
        {
            // The employee rows are read in a separate context call because the time reporting
            // service below is given each row and does its own work outside this lambda.
            var reportEmployeeDetailModels = await _database.RunInSQLiteContextAsync(async sqlite =>
            {
                return await sqlite.Table<ReportEmployeeDetailModel>().Where(next =>
                    next.ReportGuid == reportModel.Guid).ToListAsync();
            }, nameof(DeleteAsync));

            foreach (var reportEmployeeDetailModel in reportEmployeeDetailModels)
            {
                // The first failure returns false right away, leaving the report, all of its
                // detail rows and the time data of any later employee rows untouched.
                if (!await _timeReportingService.DeleteTimeReportingDataAsync(reportEmployeeDetailModel))
                {
                    return false;
                }
            }

            return await _database.RunInSQLiteContextAsync(async sqlite =>
            {
                // These bulk deletes match on ReportGuid alone, without the user and domain
                // filter, and their counts are not checked; an empty report simply deletes
                // nothing.
                await sqlite.Table<ReportEmployeeDetailModel>().DeleteAsync(next =>
                    next.ReportGuid == reportModel.Guid);

                await sqlite.Table<ReportMaterialDetailModel>().DeleteAsync(next =>
                    next.ReportGuid == reportModel.Guid);

                await sqlite.Table<ActivityChecklistItemModel>().DeleteAsync(next =>
                    next.ReportGuid == reportModel.Guid);

                // Only the report row's own delete decides the result, true when exactly one row
                // went away.
                return await sqlite.DeleteAsync(reportModel) == 1;
            }, nameof(DeleteAsync));
        }

        /// <summary>
        /// Returns all reports of the current user and domain as item view models, newest Date
        /// first, each built by passing its ReportModel to the view model loader.
        /// </summary>
        public Task<IList<ReportItemViewModel>> LoadReportsAsync()
        {
            return _database.RunInSQLiteContextAsync<IList<ReportItemViewModel>>(async sqlite =>
            {
                var databaseUserId = _database.DatabaseUserId;
                var databaseDomain = _database.DatabaseDomain;

                // The user id and domain are copied into locals before the query so the Where
                // expression compares plain values rather than members of the database object.
                var foundReports = await sqlite.Table<ReportModel>().Where(next =>
                    next.SeldenorUserId == databaseUserId && next.SeldenorDomain == databaseDomain).ToListAsync();

                // OrderByDescending and Select are deferred; the view models are only created when
                // ToList runs inside the lambda.
                var sortedReports = foundReports.OrderByDescending(next => next.Date);
                var createdViewModels = sortedReports.Select(next =>
                    (ReportItemViewModel) _viewModelLoader.LoadViewModel(
                        new MvxViewModelRequest<ReportItemViewModel>(), next, null));

                return createdViewModels.ToList();
            }, nameof(LoadReportsAsync));
        }

        /// <summary>
        /// Finds the untransmitted report of the current user and domain that belongs to the given
        /// maintenance; null when there is none.
        /// </summary>
        public Task<ReportModel> GetActiveMaintenanceReport(Guid maintenanceGuid)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                var databaseUserId = _database.DatabaseUserId;
                var databaseDomain = _database.DatabaseDomain;

                var foundMaintenances = await sqlite.Table<ReportModel>().Where(next => 
                    next.SeldenorUserId == databaseUserId && next.SeldenorDomain == databaseDomain &&
                    next.MaintenanceGuid == maintenanceGuid && !next.IsTransmitted).ToListAsync();

                // With several matches it takes the last row in the order the query returned them,
                // not a row chosen by date.
                return foundMaintenances.LastOrDefault();
            }, nameof(GetActiveMaintenanceReport));
        }

        /// <summary>
        /// Same lookup as the maintenance variant but keyed by machine inventory number: an
        /// untransmitted report of this user and domain, the last match or null.
        /// </summary>
        public Task<ReportModel> GetActiveReport(string machineInvNo)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                var databaseUserId = _database.DatabaseUserId;
                var databaseDomain = _database.DatabaseDomain;

                var foundReports = await sqlite.Table<ReportModel>().Where(next => 
                    next.SeldenorUserId == databaseUserId && next.SeldenorDomain == databaseDomain &&
                    next.MachineInvNo == machineInvNo && !next.IsTransmitted).ToListAsync();

                return foundReports.LastOrDefault();
            }, nameof(GetActiveReport));
        }

        /// <summary>
        /// Builds an employee group view model straight from the employee model without touching
        /// the database; reportGuid plays no part in the result.
        /// </summary>
        public Task<EmployeeReportItemViewModel> CreateNewEmployeeDataAsync(Guid reportGuid, EmployeeModel employee)
        {
            return Task.FromResult((EmployeeReportItemViewModel) _viewModelLoader.LoadViewModel(
                new MvxViewModelRequest<EmployeeReportItemViewModel>(), employee, null));
        }

        /// <summary>
        /// Inserts an employee detail row for a profession (function), copying personal fields from
        /// the employee and pricing fields from the function with zero hours, then wraps it in a
        /// profession item view model; null when the insert fails.
        /// </summary>
        public Task<EmployeeProfessionReportItemViewModel> CreateNewProfessionDataAsync(Guid reportGuid, EmployeeModel employeeModel, FunctionModel functionModel)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                var model = new ReportEmployeeDetailModel
                {
                    SeldenorUserId = _database.DatabaseUserId,
                    SeldenorDomain = _database.DatabaseDomain,
                    InrPers = employeeModel.Inr,
                    BezPers = employeeModel.SuchName,
                    LstaPers = employeeModel.LstaDir,
                    BezFunk = functionModel.Bez,
                    Me = functionModel.Eh,
                    Std = decimal.Zero,
                    AnsFunk = functionModel.Preis,
                    AnsPers = employeeModel.PersLans,
                    KarPers = employeeModel.Kar,
                    GKarPers = employeeModel.KarGs,
                    KstPers = employeeModel.Kst,
                    InrFunk = functionModel.Nr,
                    KarFunk = functionModel.Kar,
                    GKarFunk = functionModel.GKar,
                    KstFunk = functionModel.Kst,
                    ReportGuid = reportGuid
                };

                var saved = await sqlite.InsertAsync(model) == 1;
                if (!saved)
                {
                    return null;
                }

                // Editor mode and the recorded check are derived the same way as when existing
                // rows are loaded, so a new item starts in the same state a reloaded one would.
                var editorMode = await FindEditorModeAsync(employeeModel);
                var isTimeReportingDataRecorded = await IsTimeReportingDataRecordedAsync(sqlite, model);
                // A fresh row has no time entries yet, so the duration starts at zero when
                // construction time is enabled and stays null otherwise, matching what
                // FindWorkingDurationAsync would give for an empty entry list.
                var workingDuration = await _domainService.IsConstructionTimeEnabledAsync() ? (decimal?) decimal.Zero : null;

                var dataForLoading = new EmployeeProfessionReportItemViewModel.InData(model, employeeModel, editorMode, isTimeReportingDataRecorded, workingDuration);
                return (EmployeeProfessionReportItemViewModel) _viewModelLoader.LoadViewModel(
                    new MvxViewModelRequest<EmployeeProfessionReportItemViewModel>(), dataForLoading, null);
            }, nameof(CreateNewProfessionDataAsync));
        }

        /// <summary>
        /// Inserts an employee detail row for a wage type, copying the employee's personal fields
        /// plus the wage type's Lsta, title and group with zero hours, and returns a wage type item
        /// view model, or null when the insert fails.
        /// </summary>
        public Task<EmployeeWageTypeReportItemViewModel> CreateNewWageTypeDataAsync(Guid reportGuid, EmployeeModel employeeModel, WageTypeResponseModel wageTypeModel)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                var model = new ReportEmployeeDetailModel
                {
                    SeldenorUserId = _database.DatabaseUserId,
                    SeldenorDomain = _database.DatabaseDomain,
                    InrPers = employeeModel.Inr,
                    BezPers = employeeModel.SuchName,
                    LstaPers = employeeModel.LstaDir,
                    Std = decimal.Zero,
                    AnsPers = employeeModel.PersLans,
                    KarPers = employeeModel.Kar,
                    GKarPers = employeeModel.KarGs,
                    KstPers = employeeModel.Kst,
                    Lsta = wageTypeModel.Lsta,
                    LstaBez = wageTypeModel.Title,
                    LstaGroup = wageTypeModel.Group,
                    ReportGuid = reportGuid
                };

                var saved = await sqlite.InsertAsync(model) == 1;
                if (!saved)
                {
                    return null;
                }

                // Wage type items get only the row; no editor mode, duration or recorded flag is
                // computed for them.
                var dataForLoading = new EmployeeWageTypeReportItemViewModel.InData(model);
                return (EmployeeWageTypeReportItemViewModel) _viewModelLoader.LoadViewModel(
                    new MvxViewModelRequest<EmployeeWageTypeReportItemViewModel>(), dataForLoading, null);
            }, nameof(CreateNewWageTypeDataAsync));
        }

        /// <summary>
        /// Saves changes to an employee detail row; true when exactly one row was updated.
        /// </summary>
        public Task<bool> UpdateDataAsync(ReportEmployeeDetailModel dataModel)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                return await sqlite.UpdateAsync(dataModel) == 1;
            }, nameof(UpdateDataAsync));
        }

        /// <summary>
        /// Deletes one employee detail row, after first asking the time reporting service to remove
        /// that row's time data; if that fails the row is kept and false is returned.
        /// </summary>
        public async Task<bool> DeleteDataAsync(ReportEmployeeDetailModel dataModel)
        {
            if (!await _timeReportingService.DeleteTimeReportingDataAsync(dataModel))
            {
                return false;
            }

            return await _database.RunInSQLiteContextAsync(async sqlite =>
            {
                return await sqlite.DeleteAsync(dataModel) == 1;
            }, nameof(DeleteDataAsync));
        }

        /// <summary>
        /// Rebuilds the employee section of a report: rows of this user, domain and report are
        /// grouped by InrPers, and each group becomes one employee view model holding one item per
        /// row.
        /// </summary>
        public Task<IList<EmployeeReportItemViewModel>> LoadEmployeesDataAsync(Guid reportGuid)
        {
            return _database.RunInSQLiteContextAsync<IList<EmployeeReportItemViewModel>>(async sqlite =>
            {
                var databaseUserId = _database.DatabaseUserId;
                var databaseDomain = _database.DatabaseDomain;

                // Read once before the groups are processed and captured by the local functions,
                // so every profession item in this load uses the same setting.
                var hasTimeReporting = await _domainService.IsConstructionTimeEnabledAsync();

                var foundEmployeeDetails = await sqlite.Table<ReportEmployeeDetailModel>().Where(next =>
                    next.SeldenorUserId == databaseUserId && next.SeldenorDomain == databaseDomain && next.ReportGuid == reportGuid).ToListAsync();

                var groupedEmployees = foundEmployeeDetails.GroupBy(next => next.InrPers);
                // The lambda is async, so Select produces one task per employee group; they are
                // awaited together with Task.WhenAll below and share the same connection.
                var createdEmployeeViewModels = groupedEmployees.Select(async next =>
                {
                    var employee = await _pickerService.GetEmployeeAsync(next.First().InrPers);
                    if (employee is null)
                    {
                        employee = new EmployeeModel
                        {
                            Inr = next.First().InrPers,
                            LstaDir = next.First().LstaPers,
                            SuchName = next.First().BezPers,
                            InrFunk = next.First().InrFunk,
                        };
                    }

                    var employeeVm = (EmployeeReportItemViewModel) _viewModelLoader.LoadViewModel(
                        new MvxViewModelRequest<EmployeeReportItemViewModel>(), employee, null);

                    // Rows keep the order in which the query returned them within each group;
                    // absence and expense rows become wage type items, every other row a
                    // profession item.
                    foreach (var model in next)
                    {
                        if (model.IsAbsence() || model.IsExpense())
                        {
                            employeeVm.ReportItems.Add(await CreateEmployeeWageTypeItemForLoadingAsync(model));
                        }
                        else
                        {
                            employeeVm.ReportItems.Add(await CreateEmployeeReportItemForLoadingAsync(model, employee));
                        }
                    }

                    // The summary is computed only after all rows of the group have been added as
                    // items.
                    employeeVm.CalculateSummary();

                    return employeeVm;

                    // Wage type items are built from the row alone; the time entry query here does
                    // not feed the view model.
                    async Task<EmployeeWageTypeReportItemViewModel> CreateEmployeeWageTypeItemForLoadingAsync(ReportEmployeeDetailModel model)
                    {
                        await sqlite.Table<TimeReportingModel>().Where(nextTr =>
                            nextTr.EmployeeDetailId == model.RowId).ToListAsync();

                        var dataForLoading = new EmployeeWageTypeReportItemViewModel.InData(model);
                        return (EmployeeWageTypeReportItemViewModel) _viewModelLoader.LoadViewModel(
                            new MvxViewModelRequest<EmployeeWageTypeReportItemViewModel>(), dataForLoading, null);
                    }

                    async Task<EmployeeProfessionReportItemViewModel> CreateEmployeeReportItemForLoadingAsync(ReportEmployeeDetailModel model, EmployeeModel employeeModel)
                    {
                        decimal? workingDuration;
                        if (hasTimeReporting)
                        {
                            workingDuration = await FindWorkingDurationAsync(sqlite, model);
                        }
                        else
                        {
                            workingDuration = null;
                        }

                        var editorMode = await FindEditorModeAsync(employeeModel);
                        var isTimeReportingDataRecorded = await IsTimeReportingDataRecordedAsync(sqlite, model);

                        var dataForLoading = new EmployeeProfessionReportItemViewModel.InData(model, employeeModel, editorMode, isTimeReportingDataRecorded, workingDuration);
                        return (EmployeeProfessionReportItemViewModel) _viewModelLoader.LoadViewModel(
                            new MvxViewModelRequest<EmployeeProfessionReportItemViewModel>(), dataForLoading, null);
                    }
                });

                // Task.WhenAll returns results in the order of the tasks, so employees appear in
                // the order their InrPers first occurs in the query results.
                var list = await Task.WhenAll(createdEmployeeViewModels);

                return list.ToList();
            }, nameof(LoadEmployeesDataAsync));
        }

        /// <summary>
        /// Re-reads the item's row by RowId and hands the item freshly derived data through
        /// SetNewModel, so edits made in other views, such as new time entries, show up; returns
        /// true whenever it completes.
        /// </summary>
        public Task<bool> ReloadEmployeeDetailAsync(EmployeeProfessionReportItemViewModel item)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                // FirstAsync expects the row to still exist; a row deleted meanwhile leads to an
                // exception instead of false.
                var model = await sqlite.Table<ReportEmployeeDetailModel>().Where(next =>
                    next.RowId == item.Model.RowId).FirstAsync();

                EmployeeProfessionReportItemViewModel.InData dataForLoading;

                // Both branches compute the editor mode and the recorded flag; they differ only in
                // whether the working duration is summed or left null.
                if (await _domainService.IsConstructionTimeEnabledAsync())
                {
                    var workingDuration = await FindWorkingDurationAsync(sqlite, model);
                    var editorMode = await FindEditorModeAsync(item.Employee);
                    var isTimeReportingDataRecorded = await IsTimeReportingDataRecordedAsync(sqlite, model);

                    dataForLoading = new EmployeeProfessionReportItemViewModel.InData(model, item.Employee, editorMode, isTimeReportingDataRecorded, workingDuration);
                }
                else
                {
                    var editorMode = await FindEditorModeAsync(item.Employee);
                    var isTimeReportingDataRecorded = await IsTimeReportingDataRecordedAsync(sqlite, model);

                    dataForLoading = new EmployeeProfessionReportItemViewModel.InData(model, item.Employee, editorMode, isTimeReportingDataRecorded, null);
                }

                item.SetNewModel(dataForLoading);
                return true;
            }, nameof(ReloadEmployeeDetailAsync));
        }

        /// <summary>
        /// Decides whether the time recording dialog may be opened for a profession item, based on
        /// the employee's editor mode and the row's time entries.
        /// </summary>
        public Task<bool> CanOpenTimeRecordingDialogAsync(EmployeeProfessionReportItemViewModel item)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                var editorMode = await FindEditorModeAsync(item.Employee);
                var mode = editorMode;

                var isTimeReportingDataRecorded = await IsTimeReportingDataRecordedAsync(sqlite, item.Model);

                switch (mode)
                {
                    // Without construction time the dialog is never offered.
                    case ReportEditorMode.Default:
                        return false;
                    case ReportEditorMode.ConstructionTime:
                        return true;
                    // In direct mode the dialog opens only if complete time entries already exist
                    // or no hours were typed in directly; for example Std 2.5 with no complete
                    // entries gives false, while Std 0 gives true.
                    case ReportEditorMode.ConstructionTimeDirect:
                        return isTimeReportingDataRecorded || item.Model.Std == 0;
                    default:
                        // Any other enum value is rejected rather than silently allowed.
                        throw new NotSupportedException();
                }
            }, nameof(CanOpenTimeRecordingDialogAsync));
        }

        /// <summary>
        /// Adds up GetWorkingDuration over every time entry of the given employee row; an empty
        /// list sums to 0.
        /// </summary>
        private async Task<decimal> FindWorkingDurationAsync(SQLite.SQLiteAsyncConnection sqlite, ReportEmployeeDetailModel model)
        {
            var foundTimeEntries = await sqlite.Table<TimeReportingModel>().Where(nextTr =>
                nextTr.EmployeeDetailId == model.RowId).ToListAsync();

            return foundTimeEntries.Sum(nextTr => nextTr.GetWorkingDuration());
        }

        /// <summary>
        /// Counts only entries that have both From and To set, so an entry with just one of them
        /// does not count as recorded.
        /// </summary>
        private async Task<bool> IsTimeReportingDataRecordedAsync(SQLite.SQLiteAsyncConnection sqlite, ReportEmployeeDetailModel model)
        {
            var employeeDataId = model.RowId;
            var found = await sqlite.Table<TimeReportingModel>().Where(next => 
                next.EmployeeDetailId == employeeDataId && next.From != null && next.To != null).CountAsync();
            return found > 0;
        }

        /// <summary>
        /// The employee's own direct flag matters only when construction time is enabled; a null
        /// employee falls through to the plain construction time mode.
        /// </summary>
        private async Task<ReportEditorMode> FindEditorModeAsync(EmployeeModel employee)
        {
            if (!await _domainService.IsConstructionTimeEnabledAsync())
            {
                return ReportEditorMode.Default;
            }

            if (employee != null && employee.IsDirectConstructionTime)
            {
                return ReportEditorMode.ConstructionTimeDirect;
            }

            return ReportEditorMode.ConstructionTime;
        }

        /// <summary>
        /// Looks for a time entry of this report that overlaps another entry for the same person
        /// and returns the first one found, or null when nothing overlaps.
        /// </summary>
        public Task<TimeReportingModel> CheckOverlappingEmployeeDataAsync(ReportModel report)
        {
            // A worker can not be in two places at once.

            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                // All reports of the same date, user and domain are loaded once; the list can
                // include this report itself when it is stored, so other rows for the same person
                // on this report are compared too.
                var allReports = await sqlite.Table<ReportModel>().Where(next => 
                    next.Date == report.Date && next.SeldenorUserId == report.SeldenorUserId
                    && next.SeldenorDomain == report.SeldenorDomain).ToListAsync();

                var employees = await sqlite.Table<ReportEmployeeDetailModel>().Where(next =>
                    next.ReportGuid == report.Guid).ToListAsync();

                foreach (var employee in employees)
                {
                    var timeReportingDataForEmployee = await sqlite.Table<TimeReportingModel>().Where(next =>
                        next.EmployeeDetailId == employee.RowId).ToListAsync();

                    // Every pair is checked once (i before j); for entries A, B, C where only A
                    // and C overlap, the loop reaches i=0, j=2 and returns C.
                    for (int i = 0; i < timeReportingDataForEmployee.Count; i++)
                    {
                        for (int j = i + 1; j < timeReportingDataForEmployee.Count; j++)
                        {
                            if (timeReportingDataForEmployee[i].IsOverlapping(timeReportingDataForEmployee[j]))
                            {
                                return timeReportingDataForEmployee[j];
                            }
                        }
                    }

                    // The same employee can be working in multiple locations the same day
                    var otherEmployeeData = new List<ReportEmployeeDetailModel>();
                    foreach (var nextReportsForDate in allReports)
                    {
                        // Rows with the same InrPers on the same-date reports are collected,
                        // excluding the employee row under test by its RowId.
                        var foundEmployeeData = await sqlite.Table<ReportEmployeeDetailModel>().Where(next =>
                            next.ReportGuid == nextReportsForDate.Guid && next.InrPers == employee.InrPers
                            && next.RowId != employee.RowId).ToListAsync();
                        otherEmployeeData.AddRange(foundEmployeeData);
                    }

                    var timeReportingDataForOthers = new List<TimeReportingModel>();
                    foreach (var nextForeignEmployee in otherEmployeeData)
                    {
                        var tmp = await sqlite.Table<TimeReportingModel>().Where(next => next.EmployeeDetailId == nextForeignEmployee.RowId).ToListAsync();
                        timeReportingDataForOthers.AddRange(tmp);
                    }

                    // A clash with another row's entries returns this report's entry, not the
                    // other one, so the caller gets an entry it can edit here.
                    foreach (var foreignTimeReportingModel in timeReportingDataForOthers)
                    {
                        foreach (var ourTimeReportingModel in timeReportingDataForEmployee)
                        {
                            if (foreignTimeReportingModel.IsOverlapping(ourTimeReportingModel))
                            {
                                return ourTimeReportingModel;
                            }
                        }
                    }
                }

                return null;
            }, nameof(CheckOverlappingEmployeeDataAsync));
        }

        /// <summary>
        /// Inserts a material row copied from the function's number, description, unit, price and
        /// cost fields with quantity zero, and returns its item view model, or null when the insert
        /// fails.
        /// </summary>
        public Task<MaterialReportItemViewModel> CreateNewMaterialDataAsync(Guid reportGuid, FunctionModel functionModel)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                var modelForLoading = new ReportMaterialDetailModel
                {
                    SeldenorUserId = _database.DatabaseUserId,
                    SeldenorDomain = _database.DatabaseDomain,
                    Inr = functionModel.Nr,
                    Bez = functionModel.Bez,
                    Me = functionModel.Eh,
                    Menge = decimal.Zero,
                    Preis = functionModel.Preis,
                    Kar = functionModel.Kar,
                    GKar = functionModel.GKar,
                    Kst = functionModel.Kst,
                    ReportGuid = reportGuid
                };

                var saved = await sqlite.InsertAsync(modelForLoading) == 1;
                if (!saved)
                {
                    return null;
                }

                return (MaterialReportItemViewModel) _viewModelLoader.LoadViewModel(
                    new MvxViewModelRequest<MaterialReportItemViewModel>(), modelForLoading, null);
            }, nameof(CreateNewMaterialDataAsync));
        }

        /// <summary>
        /// Saves changes to a material row; true when exactly one row was updated.
        /// </summary>
        public Task<bool> UpdateDataAsync(ReportMaterialDetailModel dataModel)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                return await sqlite.UpdateAsync(dataModel) == 1;
            }, nameof(UpdateDataAsync));
        }

        /// <summary>
        /// Deletes a material row directly; unlike employee rows there is no time reporting data to
        /// remove first.
        /// </summary>
        public Task<bool> DeleteDataAsync(ReportMaterialDetailModel dataModel)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                return await sqlite.DeleteAsync(dataModel) == 1;
            }, nameof(DeleteDataAsync));
        }        

        /// <summary>
        /// Returns the material rows of this user, domain and report as item view models, in the
        /// order the query returns them; each view model is given its row as parameter.
        /// </summary>
        public Task<IList<MaterialReportItemViewModel>> LoadMaterialsAsync(Guid reportGuid)
        {
            return _database.RunInSQLiteContextAsync<IList<MaterialReportItemViewModel>>(async sqlite =>
            {
                var databaseUserId = _database.DatabaseUserId;
                var databaseDomain = _database.DatabaseDomain;

                var foundReportMaterialDetails = await sqlite.Table<ReportMaterialDetailModel>().Where(next =>
                    next.SeldenorUserId == databaseUserId && next.SeldenorDomain == databaseDomain && next.ReportGuid == reportGuid).ToListAsync();

                var createdViewModels = foundReportMaterialDetails.Select(next => 
                    (MaterialReportItemViewModel) _viewModelLoader.LoadViewModel(
                        new MvxViewModelRequest<MaterialReportItemViewModel>(), next, null));
                return createdViewModels.ToList();
            }, nameof(LoadMaterialsAsync));
        }
    }
}
