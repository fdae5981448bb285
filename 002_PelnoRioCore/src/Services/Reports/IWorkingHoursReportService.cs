using System;
using System.Data;
using System.Threading.Tasks;
using MvvmCross;

namespace PelnoRio.Core.Services.Reports
{
    /// <summary>
    /// Builds the table of hours worked per employee on one day.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IWorkingHoursReportService
    {
        Task<DataTable> GetWorkingHoursReportData(DateTime reportDate);
    }
}
