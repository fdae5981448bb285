/*
 * These are the typed settings the core reads for the signed-in user, their domain, licence and
 * last-opened items. Many values have no setter on this interface, so callers can only fill them
 * through SaveUserInformation, SaveLicenseInformation and UpdateDomain.
 */
using MvvmCross;
using PelnoRio.Core.Models.API;
using System;

namespace PelnoRio.Core.Adapters
{
    /// <summary>
    /// Typed access to the stored user, domain, licence and last-opened settings.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface ISettingsAdapter
    {
        bool UsePermanentSettings { get; set; }
        string Login { get; }
        string Password { get; }
        string UserFullName { get; }
        string UserId { get; }
        string SeldenorDomain { get; }
        string SeldenorWebserviceURL { get; set; }
        string SeldenorAdrNr { get; }
        string UsergroupMaster { get; }
        string[] Usergroups { get; set; }
        string[] Domains { get; set; }
        bool HasWerkstattApp { get; }
        bool HasWerkstattConstructionManagerApp { get; }
        bool HasGpsApp { get; }
        (long Id, string Name) DefaultConstructionSite { get; set; }
        Guid LastOpenedReportItem { get; set; }
        Guid LastOpenedMaintenanceItem { get; set; }
        string LastOpenedMachineItem { get; set; }
        DateTime LastCredentialsCheckUtc { get; set; }
        string ServicesBaseURL { get; set; }

        /// <summary>
        /// Ids are kept per domain name, and each is set through SetWebApiClientId.
        /// </summary>
        Guid GetWebApiClientId(string domain);

        void SetWebApiClientId(string domain, Guid clientId);

        void Flush();

        /// <summary>
        /// The login and password are stored in one call with the server's login answer, the chosen
        /// domain and that domain's user group.
        /// </summary>
        void SaveUserInformation(string login, string password, LoginResponseModel model, LoginResponseModel.DomainModel domain, UsergroupResponseModel usergroup);

        void SaveLicenseInformation(LicenseModel license);

        void UpdateDomain(string domain, UsergroupResponseModel usergroup);
    }
}
