using System.Threading.Tasks;
using MvvmCross;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.Reports;

namespace PelnoRio.Core.Services.Reports
{
    /// <summary>
    /// Sends a stored report with its details to the server.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IReportSubmittingService
    {
        Task<ApiClientResponse<bool, string>> SubmitAsync(ReportModel reportData);
    }
}
