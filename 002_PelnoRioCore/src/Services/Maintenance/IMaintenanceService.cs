using MvvmCross;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Maintenance;
using PelnoRio.Core.ViewModels.Maintenance;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelnoRio.Core.Services.Maintenance
{
    /// <summary>
    /// Loads the planned maintenance list and the details of one planned maintenance.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IMaintenanceService
    {
        Task<ApiClientResponse<IList<MaintenanceItemViewModel>, string>> GetPlannedServicesAsync();

        Task<ApiClientResponse<IList<MaintenanceDetailItemViewModel>, string>> GetMaintenanceDetailsAsync(PlannedMaintenanceModel model);
    }
}
