/*
 * Declares local report storage: a report is created, updated, deleted and looked up, and its
 * employee, profession, wage-type and material lines are tied to it by reportGuid. Line changes go
 * through UpdateDataAsync and DeleteDataAsync, whose overloads are picked by the type of the
 * argument.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross;
using PelnoRio.Core.Models.API.Employees;
using PelnoRio.Core.Models.API.Professions;
using PelnoRio.Core.Models.API.TimeReporting;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.ViewModels.Reports;

namespace PelnoRio.Core.Services.Reports
{
    /// <summary>
    /// Local storage of reports and of their employee, wage-type and material lines.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IReportsService
    {
        /// <summary>
        /// maintenanceGuid is optional; GetActiveMaintenanceReport looks a report up by the same
        /// kind of Guid.
        /// </summary>
        Task<ReportModel> CreateEmptyAsync(Guid maintenanceGuid = default(Guid));

        Task<bool> UpdateAsync(ReportModel reportModel);

        Task<bool> DeleteAsync(ReportModel reportModel);

        Task<IList<ReportItemViewModel>> LoadReportsAsync();

        Task<ReportModel> GetActiveMaintenanceReport(Guid maintenanceGuid);

        /// <summary>
        /// An active report is found either by maintenance Guid or by the machineInvNo string.
        /// </summary>
        Task<ReportModel> GetActiveReport(string machineInvNo);

        Task<EmployeeReportItemViewModel> CreateNewEmployeeDataAsync(Guid reportGuid, EmployeeModel employee);

        Task<EmployeeProfessionReportItemViewModel> CreateNewProfessionDataAsync(Guid reportGuid, EmployeeModel employeeModel, FunctionModel functionModel);

        Task<EmployeeWageTypeReportItemViewModel> CreateNewWageTypeDataAsync(Guid reportGuid, EmployeeModel employeeModel, WageTypeResponseModel wageTypeModel);

        /// <summary>
        /// This overload takes an employee line; the one further down with the same name takes a
        /// material line.
        /// </summary>
        Task<bool> UpdateDataAsync(ReportEmployeeDetailModel dataModel);

        Task<bool> DeleteDataAsync(ReportEmployeeDetailModel dataModel);

        Task<IList<EmployeeReportItemViewModel>> LoadEmployeesDataAsync(Guid reportGuid);

        Task<bool> ReloadEmployeeDetailAsync(EmployeeProfessionReportItemViewModel item);

        Task<bool> CanOpenTimeRecordingDialogAsync(EmployeeProfessionReportItemViewModel item);

        /// <summary>
        /// Checks the whole report at once and answers a TimeReportingModel rather than a flag.
        /// </summary>
        Task<TimeReportingModel> CheckOverlappingEmployeeDataAsync(ReportModel report);

        /// <summary>
        /// Material lines take a FunctionModel but no employee, unlike the profession and wage-type
        /// lines above.
        /// </summary>
        Task<MaterialReportItemViewModel> CreateNewMaterialDataAsync(Guid reportGuid, FunctionModel functionModel);

        Task<bool> UpdateDataAsync(ReportMaterialDetailModel dataModel);

        Task<bool> DeleteDataAsync(ReportMaterialDetailModel dataModel);

        Task<IList<MaterialReportItemViewModel>> LoadMaterialsAsync(Guid reportGuid);
    }
}
