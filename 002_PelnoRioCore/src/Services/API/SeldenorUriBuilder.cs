/*
 * Builds endpoint URL strings for the GPS, authentication, settings and license services. Each
 * starts from a fixed default origin unless the ServicesBaseURL setting is non-empty, in which
 * case that setting's scheme, host and port replace it. The setting is read on every call. Query
 * values and path parts are concatenated as given, without escaping.
 */
using System;
using MvvmCross;
using Newtonsoft.Json;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.API.Tracker;

namespace PelnoRio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public sealed class SeldenorUriBuilder : ISeldenorUriBuilder
    {
        private readonly ISettingsAdapter _settingsAdapter;

        public SeldenorUriBuilder(ISettingsAdapter settingsAdapter)
        {
            _settingsAdapter = settingsAdapter;
        }

        /// <summary>
        /// The fixed scheme, host and port given, or those of the ServicesBaseURL setting when it
        /// is set.
        /// </summary>
        private string Origin(string origin)
        {
            var servicesBaseUrl = _settingsAdapter.ServicesBaseURL;
            // GetLeftPart(Authority) keeps scheme, host and port and drops any path or query. A
            // relative or malformed setting makes new Uri throw UriFormatException.
            return string.IsNullOrEmpty(servicesBaseUrl) ? origin : new Uri(servicesBaseUrl).GetLeftPart(UriPartial.Authority);
        }

        public string UriForGPSWebservice(string service)
        {
            var gpsService = Origin("https://gps.example") + "/GPSWebService/Sys/rest/";
            return gpsService + service;
        }

        public string UriForPositionDataMobile(string kundenNr, string domain, bool showStatusIcons, string usergroup)
        {
            var positionDataModelUrl = new PositionDataModelUrlModel(kundenNr, domain, showStatusIcons, usergroup);
            // The serialized JSON is appended to the path as raw text.
            var json = JsonConvert.SerializeObject(positionDataModelUrl);

            return UriForGPSWebservice("GetPositionDataMobile/") + json;
        }

        public string UriForTrackerCurrentPositions(string kundenNr, string domain)
        {
            var positionDataModelUrl = new TrackerCurrentPositionUriModel(kundenNr, domain);
            var json = JsonConvert.SerializeObject(positionDataModelUrl);
            return UriForGPSWebservice("GetTrackersCurrentPositions/") + json;
        }

        public string UriForLogin => Origin("https://auth.example") + "/authentication/login";

        public string UriForPasswordReset => Origin("https://settings.example") + "/authentication/PWResetRequest";

        public string UriForUsergroup(string kundenNr, string username, string domain, string setting)
        {
            var url = Origin("https://settings.example:443") + "/Settings/Setting/";
            // Produces "Organization:<kundenNr>&user:<username>&domain:<domain>&Setting:<setting>"
            // after /Settings/Setting/.
            url += "Organization:" + kundenNr + "&";
            url += "user:" + username + "&";
            url += "domain:" + domain + "&";
            url += "Setting:" + setting;

            return url;
        }

        public string UriForLicenseInfo(string kundenNr, Guid userGuid, bool licenseFilter)
        {
            if (kundenNr == null) throw new ArgumentNullException(nameof(kundenNr));
            
            // The Guid is formatted with hyphens, and the filter flag becomes 1 or 0.
            return $"{Origin("https://licenses.example")}/workspace/{kundenNr}/{userGuid}"
                   + "/Licenseinfos?LicRequestFilter=" + (licenseFilter ? 1 : 0);
        }

        public string UriForMySeldenorVersion(string webserviceUrl)
        {
            // Uses the given webservice URL directly; the ServicesBaseURL override does not apply
            // here.
            return webserviceUrl + "/webapi/version";
        }
    }
}
