using System.Threading.Tasks;
using MvvmCross;

namespace PelnoRio.Core.Services.API
{
    /// <summary>
    /// Cached handshake and workshop settings of the current domain, and the features they
    /// enable.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface ISeldenorDomainService
    {
        Task RefreshAsync();

        Task FlushAsync();

        Task<bool> IsConstructionTimeEnabledAsync();

        Task<bool> IsMaintenanceHistoryAvailableAsync();

        Task<bool> IsMachineListGroupingAvailableAsync();

        Task<bool> IsReportAbsencesAndExpensesFeatureAvailableAsync();
    }
}
