using System.Collections.Generic;
using System.Threading.Tasks;

using MvvmCross;

using PelnoRio.Core.Models.API;
using PelnoRio.Core.ViewModels.History;

namespace PelnoRio.Core.Services.History
{
    /// <summary>
    /// Loads the maintenance history of a machine.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IMaintenanceHistoryService
    {
        Task<ApiClientResponse<IList<MaintenanceHistoryItemViewModel>, string>> GetHistoryAsync(string inr);
    }
}
