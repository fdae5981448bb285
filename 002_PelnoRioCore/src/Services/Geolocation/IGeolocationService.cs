using System.Threading;
using System.Threading.Tasks;

using MvvmCross;

using PelnoRio.Core.Models.API;

namespace PelnoRio.Core.Services.Geolocation
{
    /// <summary>
    /// Looks up the postal code and town of the device's current position.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IGeolocationService
    {
        Task<ApiClientResponse<string, string>> LocateAddressAsync(CancellationToken cancellationToken = default);
    }
}
