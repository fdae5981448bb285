using System;
using MvvmCross;

namespace PelnoRio.Core.Services.API
{
    /// <summary>
    /// Builds the request URIs of the login, settings, licence, version and GPS endpoints.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface ISeldenorUriBuilder
    {
        string UriForPositionDataMobile(string kundenNr, string domain, bool showStatusIcons, string usergroup);

        string UriForTrackerCurrentPositions(string kundenNr, string domain);

        string UriForLogin { get; }

        string UriForPasswordReset { get; }

        string UriForUsergroup(string kundenNr, string username, string domain, string setting);

        string UriForLicenseInfo(string kundenNr, Guid userGuid, bool licenseFilter);

        string UriForMySeldenorVersion(string webserviceUrl);
    }
}
