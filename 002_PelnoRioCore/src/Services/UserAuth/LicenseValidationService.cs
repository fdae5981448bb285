/*
 * Works out which of three tracker apps the logged-in user may use. It reads the address number
 * and first user guid from the login response and asks the API service for license info. A
 * wildcard flag grants all three apps at once. Otherwise each app id counts only if it is present
 * and not yet expired. If no app qualifies, or the API gives no usable data, the caller gets
 * LicenseModel.NoLicense and not an exception.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Services.API;
using Microsoft.Extensions.Logging;
using MvvmCross;

namespace PelnoRio.Core.Services.UserAuth
{  
    [Preserve(AllMembers = true)]
    public class LicenseValidationService : ILicenseValidationService
    {
        private readonly IApiService _apiService;
        private readonly ILogger<LicenseValidationService> _log;

        /// <summary>
        /// These ids are matched against each AppId entry in the license response by exact,
        /// case-sensitive string equality.
        /// </summary>
        private const string WerkstattAppId = "V_WQ_APP";
        private const string WerkstattConstructionManagerAppId = "VWQ_BF_APP";
        private const string GpsAppId = "V_GPS";

        public LicenseValidationService(IApiService apiService, ILogger<LicenseValidationService> log)
        {
            _apiService = apiService;
            _log = log;
        }

        /// <summary>
        /// Throws only on a malformed login response. Every API-side gap, such as a null response,
        /// null data or null AppIds, is logged as a warning and returned as NoLicense.
        /// </summary>
        public async Task<LicenseModel> GetsLicenseAsync(LoginResponseModel result)
        {
            if (result == null)
                throw new ArgumentNullException(nameof(result));
            // Guid must be a non-empty collection. Only its first element is sent to the API.
            if (result.Data == null || result.Data.Guid == null || !result.Data.Guid.Any())
                throw new ArgumentException("Model has no user guid", nameof(result));

            var adrNr = result.Data.AdrNr;
            var userGuid = result.Data.Guid.FirstOrDefault();

            var license = await _apiService.GetLicenseInfoAsync(adrNr.ToString(), userGuid);

            if (license == null || license.Data == null)
            {
                _log.LogWarning("Unable to retrieve license info");
                return LicenseModel.NoLicense;
            }

            // This is checked before AppIds, so a wildcard license is granted even when AppIds is
            // null.
            if (license.Data.IgnoreAppLicenses)
            {
                _log.LogDebug("User has a wildcard license");
                return new LicenseModel(isValid: true, werkstattApp: true, werkstattConstructionManagerApp: true, gpsApp: true);
            }

            if (license.Data.AppIds == null)
            {
                _log.LogWarning("Unable to retrieve license info");
                return LicenseModel.NoLicense;
            }

            var trackerAppIds = new[] {
                WerkstattAppId,
                WerkstattConstructionManagerAppId,
                GpsAppId
            };

            var foundAppIds = new bool[trackerAppIds.Length];
            for (var i = 0; i < trackerAppIds.Length; i++)
            {
                int j = i; // copy index for lambda usage
                // With duplicate entries for one id, only the first is considered, so a later
                // non-expired duplicate is ignored.
                var appId = license.Data.AppIds.FirstOrDefault(x => x.AppId == trackerAppIds[j]);
                if (appId == null)
                {
                    _log.LogWarning("{0} app id has not been not found", trackerAppIds[i]);
                }
                else if (appId.ExpiredDate < DateTime.Now.Date)
                {
                    _log.LogWarning("{0} app id license has expired", trackerAppIds[i]);
                }
                else
                {
                    // Reached when the entry exists and ExpiredDate is not before today's local
                    // date. For example, an ExpiredDate equal to today at midnight still counts as
                    // valid.
                    foundAppIds[i] = true;
                }
            }

            // A single valid app is enough for isValid to be true.
            if (!foundAppIds.Any(x => x))
            {
                return LicenseModel.NoLicense;
            }

            // IndexOf maps each constant back to its slot, so reordering trackerAppIds keeps the
            // flags correct.
            return new LicenseModel(
                isValid: true,
                werkstattApp: foundAppIds[Array.IndexOf(trackerAppIds, WerkstattAppId)],
                werkstattConstructionManagerApp: foundAppIds[Array.IndexOf(trackerAppIds, WerkstattConstructionManagerAppId)],
                gpsApp: foundAppIds[Array.IndexOf(trackerAppIds, GpsAppId)]
                );
        }
    }
}
