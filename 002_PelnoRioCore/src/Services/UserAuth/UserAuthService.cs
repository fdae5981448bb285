using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Localization;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Credentials;
using PelnoRio.Core.Services.API;
using PelnoRio.Core.Services.Pickers;

namespace PelnoRio.Core.Services.UserAuth
{
    /// <summary>
    /// Signs in against the auth portal, checks the licence, stores the session in the settings
    /// and registers the client with the web service of the chosen domain.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class UserAuthService : IUserAuthService
    {
        private readonly IApiService _apiService;
        private readonly ILicenseValidationService _licenseValidationService;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly ISeldenorWebApiClientIdProvider _clientIdProvider;
        private readonly ISeldenorDomainService _domainService;
        private readonly IPickerService _pickerService;
        private readonly IExceptionReporterAdapter _exceptionReporterAdapter;
        private readonly LocalizedResources _resources;
        private readonly ILogger<UserAuthService> _log;

        public UserAuthService(
            IApiService apiService,
            ILicenseValidationService licenseValidationService,
            ISettingsAdapter settingsAdapter,
            ISeldenorWebApiClientIdProvider clientIdProvider,
            ISeldenorDomainService domainService,
            IPickerService pickerService,
            IExceptionReporterAdapter exceptionReporterAdapter,
            ILocaleAdapter localeAdapter,
            ILogger<UserAuthService> log)
        {
            _apiService = apiService;
            _licenseValidationService = licenseValidationService;
            _settingsAdapter = settingsAdapter;
            _clientIdProvider = clientIdProvider;
            _domainService = domainService;
            _pickerService = pickerService;
            _exceptionReporterAdapter = exceptionReporterAdapter;
            _resources = new LocalizedResources(localeAdapter);
            _log = log;
        }

        /// <summary>
        /// A session is stored once the user, the domain and its web service are known; Flush
        /// clears all three but keeps the login.
        /// </summary>
        public bool IsAuthenticated => !string.IsNullOrEmpty(_settingsAdapter.UserId)
            && !string.IsNullOrEmpty(_settingsAdapter.SeldenorDomain)
            && !string.IsNullOrEmpty(_settingsAdapter.SeldenorWebserviceURL);

        /// <summary>
        /// Nothing is stored before the licence is found valid; a failure after storing undoes
        /// it. A cancelled domain pick ends with no error text.
        /// </summary>
        public async Task<(bool isOk, string error)> LogInAsync(string login, string password, bool saveLogin, Func<IEnumerable<string>, Task<string>> pickDomain)
        {
            LoginResponseModel answer;
            LoginResponseModel.DomainModel domain;
            LicenseModel license;
            UsergroupResponseModel usergroup;

            try
            {
                answer = await _apiService.LogInAsync(new LoginRequestModel(login, password));
                if (!answer.IsSuccess)
                {
                    return (false, answer.Result);
                }

                var domains = answer.Data?.Domains ?? new List<LoginResponseModel.DomainModel>();
                if (domains.Count == 0)
                {
                    return (false, _resources["UserAuthServiceErrorUnableToConnect"]);
                }

                // The pick answers a domain name; anything else, such as the cancel label, is a
                // cancel.
                var picked = domains.Count == 1 ? domains[0].Name : await pickDomain(domains.Select(d => d.Name));
                domain = domains.FirstOrDefault(d => d.Name == picked);
                if (domain == null)
                {
                    return (false, null);
                }

                license = await _licenseValidationService.GetsLicenseAsync(answer);
                if (!license.IsValid)
                {
                    return (false, _resources["UserAuthServiceErrorNoLicense"]);
                }

                usergroup = await _apiService.GetUsergroupAsync(answer.Data.AdrNr.ToString(), login, password, domain.Name);
            }
            catch (Exception e)
            {
                _log.LogWarning(e, "Log in failed");
                return (false, _resources["UserAuthServiceErrorUnableToConnect"]);
            }

            _settingsAdapter.UsePermanentSettings = saveLogin;

            try
            {
                _settingsAdapter.SaveUserInformation(login, password, answer, domain, usergroup);
                _settingsAdapter.SaveLicenseInformation(license);

                // The handshake reads the stored web service, domain and credentials.
                await _clientIdProvider.GetClientIdAsync();
                await _domainService.RefreshAsync();
                await _pickerService.InvalidateAsync();
            }
            catch (Exception e)
            {
                _log.LogWarning(e, "Registering the client failed");
                _settingsAdapter.Flush();
                return (false, _resources["UserAuthServiceErrorUnableToConnect"]);
            }

            _exceptionReporterAdapter.SetUserInfo(_settingsAdapter.UserId, _settingsAdapter.UserFullName);
            return (true, null);
        }

        /// <summary>
        /// A null pick changes nothing; a failure switches back and answers the previous domain.
        /// </summary>
        public async Task<(string domain, string error)> UpdateDomainAsync(Func<IEnumerable<string>, Task<string>> pickDomain)
        {
            var previousDomain = _settingsAdapter.SeldenorDomain;
            var previousUsergroup = new UsergroupResponseModel
            {
                Data = new UsergroupResponseModel.DataModel { ValueText = _settingsAdapter.UsergroupMaster, ValueArray = _settingsAdapter.Usergroups }
            };

            var domain = await pickDomain(_settingsAdapter.Domains);
            if (string.IsNullOrEmpty(domain))
            {
                return (null, null);
            }

            try
            {
                var usergroup = await _apiService.GetUsergroupAsync(_settingsAdapter.SeldenorAdrNr, _settingsAdapter.Login, _settingsAdapter.Password, domain);
                _settingsAdapter.UpdateDomain(domain, usergroup);

                // The client id is kept per domain, so the new domain gets its own handshake.
                await _clientIdProvider.GetClientIdAsync();
                await _domainService.RefreshAsync();
                await _pickerService.InvalidateAsync();
                return (domain, null);
            }
            catch (Exception e)
            {
                _log.LogWarning(e, "Switching to domain {0} failed", domain);
                _settingsAdapter.UpdateDomain(previousDomain, previousUsergroup);
                await _domainService.FlushAsync();
                await _pickerService.InvalidateAsync();
                return (null, previousDomain);
            }
        }

        /// <summary>
        /// On success the server's text is handed on as a message.
        /// </summary>
        public async Task<(bool isOk, string error)> ResetPasswordAsync(string login)
        {
            try
            {
                var answer = await _apiService.ResetPasswordAsync(new UserPasswordLostRequestModel(login, false));
                return (answer.IsSuccess, answer.Result);
            }
            catch (Exception e)
            {
                _log.LogWarning(e, "Password reset failed");
                return (false, _resources["UserAuthServiceErrorUnableToConnect"]);
            }
        }

        /// <summary>
        /// There is no server call: the stored session and the cached domain data are dropped.
        /// </summary>
        public async Task LogOutAsync()
        {
            _settingsAdapter.Flush();
            await _domainService.FlushAsync();
            await _pickerService.InvalidateAsync();
            _exceptionReporterAdapter.RemoveUserInfo();
        }

        /// <summary>
        /// Refused credentials or licence call for a log-out, which the caller does; without a
        /// session, or when the server cannot be reached, the answer is Unknown and the session
        /// stays.
        /// </summary>
        public async Task<ApiClientResponse<CredentialsValidationResult, string>> ValidateSavedCredentialsAsync()
        {
            if (!IsAuthenticated)
            {
                return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.Unknown, null);
            }

            try
            {
                var answer = await _apiService.LogInAsync(new LoginRequestModel(_settingsAdapter.Login, _settingsAdapter.Password));
                if (!answer.IsSuccess)
                {
                    return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.InvalidUsernamePassword, answer.Result);
                }

                var license = await _licenseValidationService.GetsLicenseAsync(answer);
                if (!license.IsValid)
                {
                    return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.InvalidLicense, _resources["UserAuthServiceErrorNoLicense"]);
                }

                _settingsAdapter.SaveLicenseInformation(license);
                _settingsAdapter.LastCredentialsCheckUtc = DateTime.UtcNow;
                return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.Valid);
            }
            catch (Exception e)
            {
                _log.LogWarning(e, "Credentials could not be checked");
                return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.Unknown, _resources["UserAuthServiceErrorUnableToConnect"]);
            }
        }
    }
}
