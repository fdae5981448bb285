using System.Threading.Tasks;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.ViewModels.Trackers;
using MvvmCross;

namespace PelnoRio.Core.Services.Trackers
{
    /// <summary>
    /// Finds the GPS tracker position of a machine.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface ITrackersService
    {
        Task<ApiClientResponse<TrackerItemViewModel, string>> GetMachineTrackerAsync(string inr);
    }
}
