using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.ViewModels.Reports;

namespace PelnoRio.Core.Services.Reports
{
    /// <summary>
    /// Time entries of an employee line of a report, including entries of the same employee on
    /// other reports of that day.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface ITimeReportingService
    {
        Task<IList<TimeReportingItemViewModel>> GetTimeReportingDataAsync(ReportEmployeeDetailModel employeeDetailModel);

        Task<bool> DeleteTimeReportingDataAsync(ReportEmployeeDetailModel employeeDetailModel);

        Task<TimeReportingItemViewModel> CreateNewTimeReportingItemAsync(ReportEmployeeDetailModel employeeDetailModel);

        Task<bool> DeleteTimeReportingItemAsync(TimeReportingModel item);

        Task<bool> UpdateTimeReportingItemAsync(TimeReportingModel item);

        Task<IList<TimeReportingItemViewModel>> GetForeignTimeReportingDataAsync(ReportEmployeeDetailModel employeeDetailModel);

        Task<bool> GetReadOnlyStatusAsync(ReportEmployeeDetailModel employeeDetailModel);
    }
}
