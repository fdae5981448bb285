/*
 * Builds a per-date working-hours table from the locally stored reports of the current database
 * user and domain. GetWorkingHoursReportData loads the reports and their employee detail records,
 * plus each detail's time records when construction time is enabled, and reduces them to one hour
 * value per detail RowId. It then adds one numeric column per employee with a positive total and
 * fills rows in three groups: profession data per machine, absences and expenses. FillRowData and
 * FillSummaryRowData share one running per-employee array, which the main method clears before
 * each group so every group ends with its own total row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Localization;
using PelnoRio.Core.Models.Favorites;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.Services.API;
using PelnoRio.Core.Services.Storage;
using SQLite;

namespace PelnoRio.Core.Services.Reports
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class WorkingHoursReportService : IWorkingHoursReportService
    {
        private readonly ISQLiteDatabase _database;
        private readonly LocalizedResources _resources;
        private readonly ISeldenorDomainService _domainService;

        public WorkingHoursReportService(ISQLiteDatabase database, ISeldenorDomainService domainService, ILocaleAdapter localeAdapter)
        {
            _database = database;
            _domainService = domainService;
            // The localized resources supply the label of each group's total row in
            // FillSummaryRowData.
            _resources = new LocalizedResources(localeAdapter);
        }

        public Task<DataTable> GetWorkingHoursReportData(DateTime reportDate)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                // The user id and domain scope the report query here and the favourites query
                // further down.
                var userId = _database.DatabaseUserId;
                var domain = _database.DatabaseDomain;
                var constructionTimeEnabled = await _domainService.IsConstructionTimeEnabledAsync();
                // Only reports whose Date equals reportDate exactly and that belong to this user
                // and domain are matched.
                var reportsForDate = await sqlite.Table<ReportModel>().Where(next =>
                    next.Date == reportDate && next.SeldenorUserId == userId && next.SeldenorDomain == domain).ToListAsync();

                var employeeDetailModels = new List<ReportEmployeeDetailModel>();

                // Runs one query per report; details link to their report through ReportGuid.
                foreach (var nextReportsForDate in reportsForDate)
                {
                    var details = await sqlite.Table<ReportEmployeeDetailModel>()
                        .Where(next => next.ReportGuid == nextReportsForDate.Guid).ToListAsync();

                    employeeDetailModels.AddRange(details);
                }

                // Absences and expenses are subsets of the same detail list. They feed both the
                // per-RowId values below and their own row groups.
                var absences = employeeDetailModels.Where(edm => edm.IsAbsence()).ToList();
                var expenses = employeeDetailModels.Where(edm => edm.IsExpense()).ToList();
                var timeReportingDataResult = new Dictionary<long, decimal>();

                if (constructionTimeEnabled)
                {
                    var timeReportingData = new List<TimeReportingModel>();
                    // Holds each detail's Std keyed by RowId, so details without time records
                    // still get a value in the merge below.
                    var emptyData = new Dictionary<long, decimal>();

                    foreach (var nextEmployeeDetailModel in employeeDetailModels)
                    {
                        var timeReportingDetails = await sqlite.Table<TimeReportingModel>().Where(next =>
                            next.EmployeeDetailId == nextEmployeeDetailModel.RowId).ToListAsync();

                        timeReportingData.AddRange(timeReportingDetails);
                        emptyData.Add(nextEmployeeDetailModel.RowId, nextEmployeeDetailModel.Std);
                    }

                    // Each detail's value becomes its summed working durations plus its Std. For
                    // example, durations of 3.5 and 4 with Std 0 give 7.5. The Concat and GroupBy
                    // below also add an entry for details without time records. Union compares
                    // whole key/value pairs, so the final step keeps the last value for a RowId
                    // that appears with two different values.
                    timeReportingDataResult = timeReportingData
                        .GroupBy(trd => new { trd.EmployeeDetailId })
                        .ToDictionary(g => g.Key.EmployeeDetailId, g => g.Sum(trm => trm.GetWorkingDuration()));

                    // add empty data for users without working hours added
                    timeReportingDataResult = timeReportingDataResult.Concat(emptyData).GroupBy(next => next.Key)
                        .ToDictionary(g => g.Key, g => g.Sum(next => next.Value));

                    // ignore working hours for users with absence or expenses
                    timeReportingDataResult = timeReportingDataResult.Union(
                        absences.ToDictionary(a => a.RowId, a => a.Std))
                        .Union(expenses.ToDictionary(a => a.RowId, a => a.Std))
                        .GroupBy(next => next.Key)
                        .ToDictionary(g => g.Key, g => g.Last().Value);
                } else
                {
                    // Without construction time, each detail's value is only its Std.
                    timeReportingDataResult = employeeDetailModels.ToDictionary(edm => edm.RowId, edm => edm.Std);
                }

                // Every row starts with its label, a summary flag and the group id in these three
                // columns. The per-employee values follow in the order of the employees list.
                var employeesData = new DataTable();
                employeesData.Columns.Add("Id", typeof(string));
                employeesData.Columns.Add("IsSummaryFlag", typeof(bool));
                employeesData.Columns.Add("Group", typeof(string));

                var favouriteEmployees = await sqlite.Table<UserFavoriteModel>().Where(fe =>
                    fe.RecordType == FavoriteRecordType.Employee && fe.SeldenorUserId == userId && fe.SeldenorDomain == domain).ToListAsync();

                // Keeps one detail per InrPers and drops a person whose RowId values do not sum
                // above zero, so that person gets no column. Favourites whose RecordId matches the
                // InrPers come first, then the rest by ascending InrPers. This order fixes both
                // the column order and the index into hoursSummaryValues.
                var employees = employeeDetailModels
                    .GroupBy(edm => edm.InrPers)
                    .Select(g => g.First())
                    .Where(e =>
                        {
                            var currentUserRecords = employeeDetailModels.Where(urfm => urfm.InrPers == e.InrPers);
                            return timeReportingDataResult.Where(trdr => currentUserRecords.Any(cur => cur.RowId == trdr.Key)).Sum(r => r.Value) > 0;
                        })
                    .OrderByDescending(e => favouriteEmployees.Any(fe => e.InrPers == fe.RecordId))
                    .ThenBy(e => e.InrPers)
                    .ToList();

                employees.ForEach(e =>
                {
                    // The column header puts InrPers and BezPers on separate lines.
                    var fullName = $"{e.InrPers}{Environment.NewLine}{e.BezPers}";
                    employeesData.Columns.Add(fullName, typeof(double));
                });

                var employeesCount = employees.Count();
                // One entry per machine inventory number. The first report seen supplies the
                // MachineText label, and the machines are sorted by number.
                var machines = reportsForDate.GroupBy(rfd => rfd.MachineInvNo).Select(g => g.First()).OrderBy(m => m.MachineInvNo);
                // Slot i collects the current group's total for employees[i], matching the i-th
                // employee column.
                var hoursSummaryValues = new decimal[employeesCount];

                foreach (var machine in machines)
                {
                    // Takes only profession-data details whose report belongs to this machine.
                    // Other detail types are handled in the absence and expense groups.
                    var edms = employeeDetailModels.Where(edm =>
                    {
                        if (edm.IsProfessionData())
                        {
                            return reportsForDate.Where(rfd => rfd.MachineInvNo == machine.MachineInvNo).Any(rfd => edm.ReportGuid == rfd.Guid);
                        }

                        return false;
                    }).ToList();

                    FillRowData($"{machine.MachineInvNo} {machine.MachineText}", ReportEmployeeDetailDataType.ProfessionData, employees, timeReportingDataResult, hoursSummaryValues, employeesData, edms);
                }

                // Writes the profession-data total row before the array is reused for the next
                // group.
                FillSummaryRowData(ReportEmployeeDetailDataType.ProfessionData, employeesCount, hoursSummaryValues, employeesData);

                // Builds one row per distinct Lsta code, labelled with the code and the LstaBez of
                // its first record.
                var absencesGroups = absences.GroupBy(a => new { a.Lsta }).Select(g => g.First()).OrderBy(a => a.Lsta).ToList();
                // The array is cleared so absence totals don't carry profession hours. The same
                // reset happens before the expenses group.
                Array.Clear(hoursSummaryValues, 0, hoursSummaryValues.Length);

                foreach (var absence in absencesGroups)
                {
                    var usersAbsences = absences.Where(a => a.Lsta == absence.Lsta).ToList();
                    FillRowData($"{absence.Lsta} {absence.LstaBez}", ReportEmployeeDetailDataType.Absences, employees, timeReportingDataResult, hoursSummaryValues, employeesData, usersAbsences);
                }

                FillSummaryRowData(ReportEmployeeDetailDataType.Absences, employeesCount, hoursSummaryValues, employeesData);

                // Expenses follow the same per-Lsta grouping as absences.
                var expensesGroups = expenses.GroupBy(a => new { a.Lsta }).Select(g => g.First()).OrderBy(a => a.Lsta).ToList();
                Array.Clear(hoursSummaryValues, 0, hoursSummaryValues.Length);

                foreach (var expense in expensesGroups)
                {
                    var usersExpenses = expenses.Where(e => e.Lsta == expense.Lsta).ToList();
                    FillRowData($"{expense.Lsta} {expense.LstaBez}", ReportEmployeeDetailDataType.Expenses, employees, timeReportingDataResult, hoursSummaryValues, employeesData, usersExpenses);
                }

                FillSummaryRowData(ReportEmployeeDetailDataType.Expenses, employeesCount, hoursSummaryValues, employeesData);

                return employeesData;
            }, nameof(GetWorkingHoursReportData));
        }

        /// <summary>
        /// Builds one data row for a group item from the records in userRecordsForGroupItem. It
        /// also adds each employee's unrounded value into hoursSummaryValues at that employee's
        /// position.
        /// </summary>
        private void FillRowData(string rowName, ReportEmployeeDetailDataType groupId, List<ReportEmployeeDetailModel> employees, Dictionary<long, decimal> timeReportingDataResult,
            decimal[] hoursSummaryValues, DataTable employeesData, List<ReportEmployeeDetailModel> userRecordsForGroupItem)
        {
            // The group id goes in as an int, after the label and a false summary flag.
            var rowEntities = new List<object> { rowName, false, (int)groupId };
            var rowEntitiesSum = new List<decimal>();
            var index = 0;

            foreach (var emploee in employees)
            {
                // Matches this employee's records in the group item by InrPers.
                var currentUserRecords = userRecordsForGroupItem.Where(urfm => urfm.InrPers == emploee.InrPers);
                var currentUserWorkingHours = default(decimal);

                if (currentUserRecords.Any())
                {
                    // Sums the values of every RowId belonging to this employee's records in the
                    // item. The value stays zero when the employee has none.
                    currentUserWorkingHours = timeReportingDataResult.Where(trdr => currentUserRecords.Any(cur => cur.RowId == trdr.Key)).Sum(r => r.Value);
                }

                // The summary takes the unrounded value while the row shows the value rounded by
                // ToCurrencyRound. For example, an employee with 2 hours on one machine and 3 on
                // another gets a profession total of 5.
                hoursSummaryValues[index] += currentUserWorkingHours;
                rowEntitiesSum.Add(currentUserWorkingHours.ToCurrencyRound());
                // Index advances once per employee, keeping it aligned with the column order.
                index++;
            }

            // A row whose rounded values do not sum above zero is not added. Its values have
            // already been added into hoursSummaryValues, so the group total still counts them.
            if (rowEntitiesSum.Sum() > 0)
            {
                rowEntities.AddRange(rowEntitiesSum.Cast<object>());
                employeesData.Rows.Add(rowEntities.ToArray());
            }
        }

        /// <summary>
        /// Appends the total row for a group, with one rounded value per employee column.
        /// </summary>
        private void FillSummaryRowData(ReportEmployeeDetailDataType groupId, int employeesCount, decimal[] hoursSummaryValues, DataTable employeesData)
        {
            // A group whose per-employee totals don't sum above zero gets no total row. This
            // covers an empty group, where every slot is still zero after clearing.
            var nonZeroSum = hoursSummaryValues.Sum() > 0;

            if (nonZeroSum)
            {
                // A true flag marks this as a total row; its label comes from the localized
                // resources.
                var rowEntities = new List<object> { _resources["WorkingHoursReportPageLabelTotal"], true, (int)groupId };

                for (var i = 0; i < employeesCount; i++)
                {
                    rowEntities.Add(hoursSummaryValues[i].ToCurrencyRound());
                }

                employeesData.Rows.Add(rowEntities.ToArray());
            }
        }
    }
}
