/*
 * Stores login, user, domain and licence details as typed properties over Xamarin.Essentials
 * IPreferences. Two stores are held, a persistent one and an in-memory one, and
 * UsePermanentSettings picks the store that every property except ServicesBaseURL reads and
 * writes. String lists are kept as JSON text, DateTime as ticks, and several values use keys
 * ending in the current SeldenorDomain so each domain keeps its own copy. SaveUserInformation and
 * UpdateDomain fill the store after a login or domain change, SaveLicenseInformation records the
 * licence flags, and Flush resets user-specific entries.
 */
using MvvmCross;
using MvvmCross.Logging;
using Newtonsoft.Json;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models.API;
using System;
using System.Linq;
using Xamarin.Essentials.Interfaces;

namespace PelnoRio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public class SettingsAdapter : ISettingsAdapter
    {
        /// <summary>
        /// Store that survives restarts; ServicesBaseURL always uses it, whatever
        /// UsePermanentSettings says.
        /// </summary>
        private readonly IPreferences _persistentSettings;
        /// <summary>
        /// Filled by the constructor from an IInMemorySettings instance; all writes made while
        /// UsePermanentSettings is false go here instead of the persistent store.
        /// </summary>
        private readonly IPreferences _inMemorySettings;

        /// <summary>
        /// Stored keys carry a version segment; changing any key string makes values saved under
        /// the old string unreadable.
        /// </summary>
        private const string LoginKey = "PelnoRio.v1.Login";
        /// <summary>
        /// Each default is what Get returns for a key never set, and Flush writes several of them
        /// back.
        /// </summary>
        private static readonly string LoginDefault = string.Empty;

        private const string PasswordKey = "PelnoRio.v1.Password";
        private static readonly string PasswordDefault = string.Empty;

        private const string UserFullNameKey = "PelnoRio.v1.UserFullName";
        private static readonly string UserFullNameDefault = string.Empty;

        private const string UserIdKey = "PelnoRio.v1.UserId";
        private static readonly string UserIdDefault = string.Empty;

        private const string SeldenorDataUsernameKey = "PelnoRio.v1.SeldenorDataUsername";
        private static readonly string SeldenorDataUsernameDefault = string.Empty;

        private const string SeldenorDomainKey = "PelnoRio.v1.SeldenorDomain";
        private static readonly string SeldenorDomainDefault = string.Empty;

        private const string SeldenorRestServiceURLKey = "PelnoRio.v1.SeldenorRestServiceURL";
        private static readonly string SeldenorRestServiceURLDefault = string.Empty;

        private const string SeldenorWebserviceURLKey = "PelnoRio.v1.SeldenorWebserviceURL";
        private static readonly string SeldenorWebserviceURLDefault = string.Empty;

        private const string SeldenorAdrNrKey = "PelnoRio.v1.SeldenorAdrNr";
        private static readonly string SeldenorAdrNrDefault = string.Empty;

        private const string UsergroupMasterKey = "PelnoRio.v1.UsergroupMaster";
        private static readonly string UsergroupMasterDefault = string.Empty;

        private const string UsergroupsKey = "PelnoRio.v1.Usergroups"; // Serialized string[]
        private static readonly string UsergroupsDefault = string.Empty;

        private const string DomainsKey = "PelnoRio.v1.Domains"; // Serialized string[]
        private static readonly string DomainsDefault = string.Empty;

        /// <summary>
        /// The stored key ends in "AppKey" unlike the property name; values already saved can only
        /// be found under this exact string.
        /// </summary>
        private const string HasWerkstattAppKey = "PelnoRio.v1.HasWerkstattAppKey";
        private readonly static bool HasWerkstattAppDefault = false;

        private const string HasWerkstattConstructionManagerAppKey = "PelnoRio.v1.HasWerkstattConstructionManagerApp";
        private readonly static bool HasWerkstattConstructionManagerAppDefault = false;

        private const string HasGpsAppAppKey = "PelnoRio.v1.HasGpsApp";
        private readonly static bool HasGpsAppDefault = false;

        /// <summary>
        /// Base key only; the full key appends "." and the current SeldenorDomain.
        /// </summary>
        private const string DefaultConstructionSiteAppKey = "PelnoRio.v1.DefaultConstructionSiteAppKey";

        private const string LastOpenedReportItemKey = "PelnoRio.v1.LastOpenedReportItemKey";
        private const string LastOpenedMaintenanceItemKey = "PelnoRio.v1.LastOpenedMaintenanceItemKey";
        /// <summary>
        /// Carries v2 while neighbouring keys carry v1; the key string alone decides which stored
        /// value is found.
        /// </summary>
        private const string LastOpenedMachineItemKey = "PelnoRio.v2.LastOpenedMachineItemKey";

        /// <summary>
        /// This key lacks the "PelnoRio." prefix, so renaming it would lose existing stored values.
        /// </summary>
        private const string LastCredentialsCheckUtcKey = "v1.LastCredentialsCheckUtc";
        /// <summary>
        /// Fallback for Get, equal to zero ticks; the getter checks ContainsKey first and returns
        /// DateTime.MinValue itself when the key is absent.
        /// </summary>
        private readonly static long LastCredentialsCheckUtcDefault = DateTime.MinValue.Ticks;

        /// <summary>
        /// Unset by default; kept in the persistent store only and not cleared by Flush.
        /// </summary>
        private const string ServicesBaseURLKey = "PelnoRio.v1.ServicesBaseURL";

        // Please don't change!
        private const string WebApiClientIdKey = "MySeldenor.v1.WebApiClientId";
        /// <summary>
        /// Guid.Empty means no client id is stored for that domain.
        /// </summary>
        private readonly static Guid WebApiClientIdDefault = Guid.Empty;

        /// <summary>
        /// Evaluated on every property access, so flipping UsePermanentSettings immediately
        /// redirects all later reads and writes.
        /// </summary>
        private IPreferences Settings => UsePermanentSettings ? _persistentSettings : _inMemorySettings;

        /// <summary>
        /// Set to true by the constructor; switching it does not copy any values between the two
        /// stores.
        /// </summary>
        public bool UsePermanentSettings { get; set; }

        /// <summary>
        /// Private setter; only SaveUserInformation writes Login and Password.
        /// </summary>
        public string Login
        {
            get => Settings.Get(LoginKey, LoginDefault);
            private set => Settings.Set(LoginKey, value);
        }

        public string Password
        {
            get => Settings.Get(PasswordKey, PasswordDefault);
            private set => Settings.Set(PasswordKey, value);
        }

        public string UserFullName
        {
            get => Settings.Get(UserFullNameKey, UserFullNameDefault);
            private set => Settings.Set(UserFullNameKey, value);
        }

        /// <summary>
        /// Filled from the login response Username, the same value as SeldenorDataUsername.
        /// </summary>
        public string UserId
        {
            get => Settings.Get(UserIdKey, UserIdDefault);
            private set => Settings.Set(UserIdKey, value);
        }

        /// <summary>
        /// Publicly settable, unlike most user fields here.
        /// </summary>
        public string SeldenorDataUsername
        {
            get => Settings.Get(SeldenorDataUsernameKey, SeldenorDataUsernameDefault);
            set => Settings.Set(SeldenorDataUsernameKey, value);
        }

        /// <summary>
        /// Private setter, changed by SaveUserInformation, UpdateDomain and Flush; its current
        /// value is part of the keys of every per-domain property below.
        /// </summary>
        public string SeldenorDomain
        {
            get => Settings.Get(SeldenorDomainKey, SeldenorDomainDefault);
            private set => Settings.Set(SeldenorDomainKey, value);
        }

        public string SeldenorRestServiceURL
        {
            get => Settings.Get(SeldenorRestServiceURLKey, SeldenorRestServiceURLDefault);
            set => Settings.Set(SeldenorRestServiceURLKey, value);
        }

        public string SeldenorWebserviceURL
        {
            get => Settings.Get(SeldenorWebserviceURLKey, SeldenorWebserviceURLDefault);
            set => Settings.Set(SeldenorWebserviceURLKey, value);
        }

        public string SeldenorAdrNr
        {
            get => Settings.Get(SeldenorAdrNrKey, SeldenorAdrNrDefault);
            private set => Settings.Set(SeldenorAdrNrKey, value);
        }

        public string UsergroupMaster
        {
            get => Settings.Get(UsergroupMasterKey, UsergroupMasterDefault);
            private set => Settings.Set(UsergroupMasterKey, value);
        }

        /// <summary>
        /// Stored as JSON array text; an empty entry or a null returned by the store reads as an
        /// empty array.
        /// </summary>
        public string[] Usergroups
        {
            // The pattern match rejects a null from the store, so only a non-empty string reaches
            // the JSON parser.
            get => Settings.Get(UsergroupsKey, UsergroupsDefault) is string serializedUsergroups && !string.IsNullOrEmpty(serializedUsergroups)
                ? JsonConvert.DeserializeObject<string[]>(serializedUsergroups)
                : new string[] { };
            set
            {
                // Null and empty arrays both store the empty default, so both read back as an
                // empty array; e.g. ["A","B"] is stored as the text ["A","B"].
                if (value is null || !value.Any())
                {
                    Settings.Set(UsergroupsKey, UsergroupsDefault);
                }
                else
                {
                    var serializedUsergroups = JsonConvert.SerializeObject(value);
                    Settings.Set(UsergroupsKey, serializedUsergroups);
                }
            }
        }

        /// <summary>
        /// Same JSON encoding and empty handling as Usergroups.
        /// </summary>
        public string[] Domains
        {
            get => Settings.Get(DomainsKey, DomainsDefault) is string serializedDomains && !string.IsNullOrEmpty(serializedDomains)
                ? JsonConvert.DeserializeObject<string[]>(serializedDomains)
                : new string[] { };
            set
            {
                if (value is null || !value.Any())
                {
                    Settings.Set(DomainsKey, DomainsDefault);
                }
                else
                {
                    var serializedDomains = JsonConvert.SerializeObject(value);
                    Settings.Set(DomainsKey, serializedDomains);
                }
            }
        }

        /// <summary>
        /// Licence flags below are written only by SaveLicenseInformation and set back to false by
        /// Flush.
        /// </summary>
        public bool HasWerkstattApp
        {
            get => Settings.Get(HasWerkstattAppKey, HasWerkstattAppDefault);
            private set => Settings.Set(HasWerkstattAppKey, value);
        }

        public bool HasWerkstattConstructionManagerApp
        {
            get => Settings.Get(HasWerkstattConstructionManagerAppKey, HasWerkstattConstructionManagerAppDefault);
            private set => Settings.Set(HasWerkstattConstructionManagerAppKey, value);
        }

        public bool HasGpsApp
        {
            get => Settings.Get(HasGpsAppAppKey, HasGpsAppDefault);
            private set => Settings.Set(HasGpsAppAppKey, value);
        }

        /// <summary>
        /// Stored per domain as JSON of the tuple, with Item1 and Item2 as field names because
        /// tuple element names exist only at compile time; a missing or blank entry reads as (0,
        /// null).
        /// </summary>
        public (long Id, string Name) DefaultConstructionSite
        {
            get => Settings.Get($"{DefaultConstructionSiteAppKey}.{SeldenorDomain}", null) is string serializedDefaultConstructionSite && !string.IsNullOrWhiteSpace(serializedDefaultConstructionSite)
                ? JsonConvert.DeserializeObject<(long Id, string Name)>(serializedDefaultConstructionSite)
                : (0, null);
            // Values are read and written under the domain that is current at call time; change
            // SeldenorDomain first when switching.
            set => Settings.Set($"{DefaultConstructionSiteAppKey}.{SeldenorDomain}", JsonConvert.SerializeObject(value));
        }

        /// <summary>
        /// Keyed per domain like DefaultConstructionSite; Guid.Empty means nothing is stored.
        /// </summary>
        public Guid LastOpenedReportItem
        {
            get => Settings.Get($"{LastOpenedReportItemKey}.{SeldenorDomain}", Guid.Empty);
            set => Settings.Set($"{LastOpenedReportItemKey}.{SeldenorDomain}", value);
        }

        public Guid LastOpenedMaintenanceItem
        {
            get => Settings.Get($"{LastOpenedMaintenanceItemKey}.{SeldenorDomain}", Guid.Empty);
            set => Settings.Set($"{LastOpenedMaintenanceItemKey}.{SeldenorDomain}", value);
        }

        /// <summary>
        /// Per-domain string; null means nothing is stored.
        /// </summary>
        public string LastOpenedMachineItem
        {
            get => Settings.Get($"{LastOpenedMachineItemKey}.{SeldenorDomain}", null);
            set => Settings.Set($"{LastOpenedMachineItemKey}.{SeldenorDomain}", value);
        }

        /// <summary>
        /// Saved as a tick count without its Kind, so the value reads back with
        /// DateTimeKind.Unspecified even though callers store UTC.
        /// </summary>
        public DateTime LastCredentialsCheckUtc
        {
            get => Settings.ContainsKey(LastCredentialsCheckUtcKey) ? new DateTime(Settings.Get(LastCredentialsCheckUtcKey, LastCredentialsCheckUtcDefault)) : DateTime.MinValue;
            set => Settings.Set(LastCredentialsCheckUtcKey, value.Ticks);
        }

        /// <summary>
        /// When set, its scheme, host and port replace those of the fixed auth, settings, licence
        /// and GPS addresses.
        /// </summary>
        public string ServicesBaseURL
        {
            // Bypasses Settings, so the value is the same whichever store UsePermanentSettings
            // selects; null when never set.
            get => _persistentSettings.Get(ServicesBaseURLKey, null);
            set => _persistentSettings.Set(ServicesBaseURLKey, value);
        }

        /// <summary>
        /// The id of the client which was used to authenticate the current user.
        /// </summary>
        public Guid GetWebApiClientId(string domain) => Settings.Get($"{WebApiClientIdKey}.{domain}", WebApiClientIdDefault);

        /// <summary>
        /// The id of the client which was used to authenticate the current user.
        /// </summary>
        public void SetWebApiClientId(string domain, Guid clientId) => Settings.Set($"{WebApiClientIdKey}.{domain}", clientId);

        /// <summary>
        /// Both stores are required and null throws ArgumentNullException; a new instance starts on
        /// the persistent store.
        /// </summary>
        public SettingsAdapter(IPreferences permanentSettings, IInMemorySettings inMemorySettings)
        {
            if (permanentSettings is null)
            {
                throw new ArgumentNullException(nameof(permanentSettings));
            }

            if (inMemorySettings is null)
            {
                throw new ArgumentNullException(nameof(inMemorySettings));
            }

            _persistentSettings = permanentSettings;
            _inMemorySettings = inMemorySettings;

            UsePermanentSettings = true;
        }

        /// <summary>
        /// Resets user-bound entries in whichever store is active by writing defaults, except the
        /// credentials check time, whose key is removed.
        /// </summary>
        public void Flush()
        {
            // These per-domain entries are cleared while SeldenorDomain still holds the current
            // domain, because their keys include it; clearing them after the domain reset would
            // hit the keys of the default domain instead.
            LastOpenedMachineItem = null;
            LastOpenedMaintenanceItem = Guid.Empty;
            LastOpenedReportItem = Guid.Empty;

            // Login, Password, UsergroupMaster, Usergroups, Domains, DefaultConstructionSite and
            // per-domain client ids are not touched by Flush.
            UserFullName = UserFullNameDefault;
            UserId = UserIdDefault;
            SeldenorDataUsername = SeldenorDataUsernameDefault;
            SeldenorDomain = SeldenorDomainDefault;
            SeldenorRestServiceURL = SeldenorRestServiceURLDefault;
            SeldenorWebserviceURL = SeldenorWebserviceURLDefault;
            SeldenorAdrNr = SeldenorAdrNrDefault;

            HasWerkstattApp = HasWerkstattAppDefault;
            HasWerkstattConstructionManagerApp = HasWerkstattConstructionManagerAppDefault;
            HasGpsApp = HasGpsAppDefault;

            // Removing the key makes LastCredentialsCheckUtc read DateTime.MinValue through its
            // ContainsKey branch.
            Settings.Remove(LastCredentialsCheckUtcKey);
        }

        /// <summary>
        /// Records a successful login in the active store; every argument is null-checked before
        /// anything is written, so a rejected call leaves the store unchanged.
        /// </summary>
        public void SaveUserInformation(string login, string password, LoginResponseModel model, LoginResponseModel.DomainModel domain, UsergroupResponseModel usergroup)
        {
            if (login is null)
            {
                throw new ArgumentNullException(nameof(login));
            }

            if (password is null)
            {
                throw new ArgumentNullException(nameof(password));
            }

            if (model is null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (domain is null)
            {
                throw new ArgumentNullException(nameof(domain));
            }

            if (usergroup is null)
            {
                throw new ArgumentNullException(nameof(usergroup));
            }

            // Like every other value here these go to the active store, so with
            // UsePermanentSettings false they never reach the persistent store.
            Login = login;
            Password = password;

            // E.g. Prename "A" and Name "B" store "A B"; a null part becomes an empty string in
            // the interpolation.
            UserFullName = $"{model.Data.Prename} {model.Data.Name}";
            UserId = model.Data.Username;
            SeldenorDataUsername = model.Data.Username;
            SeldenorDomain = domain.Name;
            SeldenorRestServiceURL = model.Data.SeldenorRestServiceURI;
            SeldenorWebserviceURL = model.Data.DblibWebSrvcURI;
            SeldenorAdrNr = model.Data.AdrNr.ToString();

            UsergroupMaster = usergroup.Data.ValueText;
            // A null or empty ValueArray is stored as the empty default by the Usergroups setter.
            Usergroups = usergroup.Data.ValueArray;

            // Stamped with the current UTC time and saved as ticks.
            LastCredentialsCheckUtc = DateTime.UtcNow;

            // Only domain names are kept, e.g. domains named "X" and "Y" become the JSON text
            // ["X","Y"]; a missing list clears Domains, which then reads as an empty array.
            if (!(model.Data.Domains is null))
            {
                Domains = model.Data.Domains.Select(d => d.Name).ToArray();
            }
            else
            {
                Domains = null;
            }
        }

        /// <summary>
        /// Copies the three licence flags into the active store.
        /// </summary>
        public void SaveLicenseInformation(LicenseModel license)
        {
            HasWerkstattApp = license.WerkstattApp;
            HasWerkstattConstructionManagerApp = license.WerkstattConstructionManagerApp;
            HasGpsApp = license.GpsApp;
        }

        /// <summary>
        /// Switches domain without a new login: from here on per-domain properties such as
        /// LastOpenedReportItem and DefaultConstructionSite resolve against the new name, while
        /// user details and Domains stay as they are.
        /// </summary>
        public void UpdateDomain(string domain, UsergroupResponseModel usergroup)
        {
            if (domain is null)
            {
                throw new ArgumentNullException(nameof(domain));
            }

            if (usergroup is null)
            {
                throw new ArgumentNullException(nameof(usergroup));
            }

            SeldenorDomain = domain;
            UsergroupMaster = usergroup.Data.ValueText;
            Usergroups = usergroup.Data.ValueArray;
        }
    }
}
