using System.Collections.Generic;
using System.Threading.Tasks;

using MvvmCross;

using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Machines;
using PelnoRio.Core.ViewModels.Machines;

namespace PelnoRio.Core.Services.Machines
{
    /// <summary>
    /// Loads the machine list, the details of one machine and its image.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IMachinesService
    {
        Task<ApiClientResponse<MachinesViewModelList, string>> GetMachinesAsync();

        Task<ApiClientResponse<IList<MachineDetailItemViewModel>, string>> GetMachineDetailsAsync(MachineModel model);

        Task<ApiClientResponse<string, string>> GetMachineImageAsync(string inr);
    }
}
