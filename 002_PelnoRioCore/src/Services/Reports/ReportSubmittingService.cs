/*
 * Sends one locally stored report to the server. It gathers the report's personnel, material and
 * checklist rows and the per-employee time rows from SQLite, all filtered by the current database
 * user, domain and report Guid. It then builds one request and posts it through the API service.
 * The public SubmitAsync does the reading, cleanup and mapping inside the database context. It
 * hands the finished lists to the private overload, which builds and posts the request, and on
 * success the public method marks the report as transmitted. Any exception during this work is
 * logged and returned as an error response instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Reports;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.Services.API;
using PelnoRio.Core.Services.Storage;

namespace PelnoRio.Core.Services.Reports
{
    /// <summary>
    /// Submits a report together with its detail rows and records on the report whether the server
    /// accepted it.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ReportSubmittingService : IReportSubmittingService
    {
        /// <summary>
        /// Injected collaborators are held for the life of the service: the API client posts the
        /// request, the database supplies the SQLite context and the user/domain scope, and the
        /// settings adapter is passed through on each post.
        /// </summary>
        private readonly IApiService _apiService;
        private readonly ISQLiteDatabase _database;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly ILogger<ReportSubmittingService> _log;

        public ReportSubmittingService(IApiService apiService,
                                       ISQLiteDatabase database,
                                       ISettingsAdapter settingsAdapter, 
                                       ILogger<ReportSubmittingService> log)
        {
            _apiService       = apiService;
            _database         = database;
            _settingsAdapter  = settingsAdapter;
            _log              = log;
        }

        /// <summary>
        /// Runs all reads, deletes and the post inside one RunInSQLiteContextAsync call. The result
        /// reports success in Data, or carries an error message when the post fails or an exception
        /// is caught.
        /// </summary>
        public Task<ApiClientResponse<bool, string>> SubmitAsync(ReportModel reportData)
        {
            return _database.RunInSQLiteContextAsync(
                async sqlite =>
                {
                    try
                    {
                        // User id and domain are read once and reused in every detail query, so
                        // only rows owned by the current database user and domain for this report
                        // are sent.
                        var databaseUserId = _database.DatabaseUserId;
                        var databaseDomain = _database.DatabaseDomain;
                        var reportGuid = reportData.Guid;

                        // Get the Personnel
                        var employeeItemsData = await sqlite
                                                    .Table<ReportEmployeeDetailModel>()
                                                    .Where(next => next.SeldenorUserId == databaseUserId &&
                                                                   next.SeldenorDomain == databaseDomain &&
                                                                   next.ReportGuid == reportGuid)
                                                    .ToListAsync()
                                                    .ConfigureAwait(false);
                        // employeesData keeps the same order and count as employeeItemsData, and
                        // the time-reporting loop relies on this to pair each stored row with its
                        // request model by index.
                        var employeesData = employeeItemsData.Select(next =>
                                                                         next.CreateSubmitRequestModel
                                                                             (reportData.Guid))
                                                             .ToList();

                        // Get the Materials
                        var materialItemsData = await sqlite
                                                    .Table<ReportMaterialDetailModel>()
                                                    .Where(next => next.SeldenorUserId == databaseUserId &&
                                                                   next.SeldenorDomain == databaseDomain &&
                                                                   next.ReportGuid == reportGuid)
                                                    .ToListAsync()
                                                    .ConfigureAwait(false);
                        // Each material is sent with the report's Guid rather than any Guid stored
                        // on the material row.
                        var materialsData
                            = materialItemsData.Select(x
                                                           =>
                                                           new MaterialSubmitRequestModel
                                                           {
                                                               Inr = x.Inr,
                                                               Menge = x.Menge,
                                                               Guid = reportData.Guid
                                                           })
                                               .ToList();

                        // Get the Checklist
                        var checklistItemsData = await sqlite
                                                     .Table<ActivityChecklistItemModel>()
                                                     .Where(next => next.SeldenorUserId == databaseUserId &&
                                                                    next.SeldenorDomain == databaseDomain &&
                                                                    next.ReportGuid == reportGuid)
                                                     .ToListAsync()
                                                     .ConfigureAwait(false);
                        // Only checked items are stored, so every stored checklist row is sent
                        // as checked.
                        var chechlistData = checklistItemsData.Select(x =>
                                                                          new
                                                                              ActivityChecklistRequestItemModel
                                                                              {
                                                                                  Group = x.Group,
                                                                                  Text = x.Text,
                                                                                  IsChecked = true
                                                                              })
                                                              .ToList();

                        // Get the time reporting items
                        var timeReportingData = new System.Collections.Generic.List<TimeReportingRequestModel>();
                        // Iterates by index instead of foreach so that employeesData[i] is the
                        // request built from employeeItemsData[i]; for example with rows [A, B,
                        // C], index 2 updates C's request.
                        for (var i = 0; i < employeeItemsData.Count; i++)
                        {
                            var employeeItem = employeeItemsData[i];

                            // Absence and expense entries contribute no time rows, and their
                            // request keeps the hours set by CreateSubmitRequestModel.
                            if (employeeItem.IsAbsence() || employeeItem.IsExpense())
                            {
                                continue;
                            }

                            var personnelData = employeesData[i];

                            // Time rows are linked by the employee detail's RowId only, without
                            // the user/domain filter used for the other tables.
                            var timeReportingItems = await sqlite
                                                     .Table<TimeReportingModel>()
                                                     .Where(next => next.EmployeeDetailId ==
                                                                    employeeItem.RowId)
                                                     .ToListAsync()
                                                     .ConfigureAwait(false);

                            // Time rows that are not completed are deleted from the local database
                            // before submission. This method does not restore them if the post
                            // later fails or returns an error.
                            var uncompletedTimeItems =
                                timeReportingItems.Where(next => !next.IsCompleted()).ToList();
                            foreach (var dt in uncompletedTimeItems)
                            {
                                await sqlite.DeleteAsync(dt).ConfigureAwait(false);
                            }

                            // The table is queried again after the deletes, so the list that is
                            // sent and summed holds only completed rows.
                            timeReportingItems = await sqlite
                                                       .Table<TimeReportingModel>()
                                                       .Where(next => next.EmployeeDetailId ==
                                                                      employeeItem.RowId)
                                                       .ToListAsync()
                                                       .ConfigureAwait(false);

                            // A missing From or To time is sent as zero. WageTypeGroup must parse
                            // as a long: a null or non-numeric value throws, which ends the whole
                            // submission in the catch block below.
                            timeReportingData.AddRange(timeReportingItems.Select(x =>
                                                                                     new
                                                                                         TimeReportingRequestModel
                                                                                         {
                                                                                             InrPers = employeeItem.InrPers,
                                                                                             Lsta = x.WageType,
                                                                                             LstaGroup
                                                                                                 = long.Parse(x.WageTypeGroup),
                                                                                             ZeitVon = x.From ?? TimeSpan.Zero,
                                                                                             ZeitBis = x.To ?? TimeSpan.Zero,
                                                                                             Menge = x.GetDisplayedDuration()
                                                                                         })
                                                                                 .ToList());

                            // Std is overwritten only when completed rows exist. For example,
                            // working durations 2.0 and 3.5 give Std = 5.5, while an employee with
                            // no rows keeps the value from CreateSubmitRequestModel.
                            if (timeReportingItems.Any())
                            {
                                personnelData.Std
                                    = timeReportingItems.Sum(x
                                                                 => x.GetWorkingDuration());
                            }
                        }

                        // Calls the private overload, which maps the report header, attaches the
                        // four prepared lists and performs the HTTP post.
                        var result
                            = await SubmitAsync(reportData,
                                                employeesData,
                                                materialsData,
                                                timeReportingData,
                                                chechlistData).ConfigureAwait(false);

                        // The report is flagged and saved only after a successful post, so a
                        // failed submission leaves it untransmitted and it can be sent again.
                        if (result.Data)
                        {
                            reportData.IsTransmitted = true;
                            await sqlite
                                  .UpdateAsync(reportData)
                                  .ConfigureAwait(false);
                        }

                        return result;
                    }
                    catch (Exception ex)
                    {
                        // Failures from the queries, parsing, deletes, the post or the final
                        // update are all caught here. The caller then receives the exception
                        // message instead of an exception.
                        _log.LogError(ex, "Cannot post the report");

                        return new ApiClientResponse<bool, string>(ex.Message);
                    }
                },
                nameof(SubmitAsync));
        }

        /// <summary>
        /// Builds the wire request from the report header plus the prepared lists and posts it.
        /// This overload does not touch the database.
        /// </summary>
        private async Task<ApiClientResponse<bool, string>> SubmitAsync(ReportModel           reportData,
                                                                        IList<PersonalSubmitRequestModel>             employeesData,
                                                                        IList<MaterialSubmitRequestModel> materialsData,
                                                                        IList<TimeReportingRequestModel>  timeReportingData,
                                                                        IList<ActivityChecklistRequestItemModel> chechlistData)
        {
            // Null Text and Place are sent as empty strings, and Text has its line breaks
            // converted by ToWindowsLineBreak. MaintenanceGuid is sent as Guid2 next to the
            // report's own Guid.
            ReportSubmitRequestModel requestModel
                = new ReportSubmitRequestModel
                {
                    Inr = reportData.MachineInvNo,
                    Date = reportData.Date,
                    Status = reportData.Status.GetApiValueString(),
                    Text = reportData.Text?.ToWindowsLineBreak() ?? string.Empty,
                    Activity = reportData.Activity,
                    ZaehlerstandKm = reportData.ValueKm,
                    ZaehlerstandH = reportData.ValueH,
                    Place = reportData.Place ?? string.Empty,
                    ConstructionSite = reportData.ConstructionSite,
                    Guid = reportData.Guid,
                    Guid2 = reportData.MaintenanceGuid,
                    Materials = materialsData,
                    Personal = employeesData,
                    Zeit = timeReportingData,
                    Checklist = chechlistData
                };

            // The settings adapter is passed along with the request on every post.
            var response = await _apiService.PostReportAsync(requestModel, _settingsAdapter)
                                            .ConfigureAwait(false);

            // On success the response is built from the success flag, which the public method
            // reads back through Data. Otherwise only the server's message is passed on.
            return response.Successful
                       ? new ApiClientResponse<bool, string>(response.Successful)
                       : new ApiClientResponse<bool, string>(response.Message);
        }
    }
}
