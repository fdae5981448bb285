using System.Threading.Tasks;
using PelnoRio.Core.Models.API;
using MvvmCross;

namespace PelnoRio.Core.Services.UserAuth
{
    /// <summary>
    /// Works out which app licences the logged-in user holds.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface ILicenseValidationService
    {
        Task<LicenseModel> GetsLicenseAsync(LoginResponseModel result);
    }
}
