/*
 * Obtains and keeps the client id that identifies this app to the WebAPIv2 backend, stored in
 * settings per current domain. A new id is a fresh Guid that is sent in a handshake request and
 * stored only once the server answers with ReturnCode 0. Both public methods take the same
 * semaphore, so concurrent callers cannot each register a different new id. The handshake URI is
 * built by RestApiUriBuilder from the current settings on every call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.API;

namespace PelnoRio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public class SeldenorWebApiClientIdProvider : ISeldenorWebApiClientIdProvider
    {
        private readonly IHttpClientService _httpClientService;
        private readonly ISeldenorBackendConfigurationProvider _configurationProvider;
        private readonly IDeviceInfoAdapter _deviceInfoAdapter;
        private readonly IAppInfoAdapter _appInfoAdapter;
        private readonly ISettingsAdapter _settingsAdapter;

        // NOTE: Guards against simultaneous request of session id from different services.
        //       Every param for WebAPIv2 requires it, especially GetDropDown calls.
        private readonly SemaphoreSlim _sessionIdSemaphore = new SemaphoreSlim(1);

        public SeldenorWebApiClientIdProvider(IHttpClientService httpClientService,
            ISeldenorBackendConfigurationProvider configurationProvider,
            IDeviceInfoAdapter deviceInfoAdapter, IAppInfoAdapter appInfoAdapter,
            ISettingsAdapter settingsAdapter)
        {
            _httpClientService = httpClientService;
            _configurationProvider = configurationProvider;
            _deviceInfoAdapter = deviceInfoAdapter;
            _appInfoAdapter = appInfoAdapter;
            _settingsAdapter = settingsAdapter;
        }

        public async Task<Guid> GetClientIdAsync()
        {
            await _sessionIdSemaphore.WaitAsync();
            try
            {
                var clientId = _settingsAdapter.GetWebApiClientId(_settingsAdapter.SeldenorDomain);
                // default(Guid) is treated as no stored id; a stored id is returned without any
                // request.
                if (clientId == default(Guid))
                {
                    // NOTE: We need to generate a new session identifier and obtain it from the server.
                    clientId = Guid.NewGuid();

                    var result = await _httpClientService.PerformGetAsync<HandshakeResponseModel>(GetSessionRequestUri(clientId));
                    // A failure throws and stores nothing, so the next call generates and
                    // registers another Guid. The message prefers Message, then Result.
                    if (result == null)
                    {
                        throw new Exception("Unable to obtain client ID");
                    }

                    if (result.ReturnCode != 0)
                    {
                        throw new Exception(result.Message ?? result.Result);
                    }

                    // Stored under the current domain so later calls for that domain reuse it.
                    _settingsAdapter.SetWebApiClientId(_settingsAdapter.SeldenorDomain, clientId);
                    return clientId;
                }

                return clientId;
            }
            finally
            {
                _sessionIdSemaphore.Release();
            }
        }

        /// <summary>
        /// Unlike GetClientIdAsync, this always sends the handshake request, reusing the stored id
        /// or a new one. It never throws for a failed answer; the response, possibly null, goes
        /// back to the caller.
        /// </summary>
        public async Task<HandshakeResponseModel> GetHandshakeDataAsync()
        {
            await _sessionIdSemaphore.WaitAsync();
            try
            {
                var clientId = _settingsAdapter.GetWebApiClientId(_settingsAdapter.SeldenorDomain);
                if (clientId == default(Guid))
                {
                    clientId = Guid.NewGuid();
                }

                var result = await _httpClientService.PerformGetAsync<HandshakeResponseModel>(GetSessionRequestUri(clientId));
                // A null or non-zero-code reply leaves settings untouched, so a new Guid is not
                // kept.
                if (result != null && result.ReturnCode == 0)
                {
                    // NOTE: We store the client ID to use it for future requests IF the handshake
                    //       succeeds.
                    _settingsAdapter.SetWebApiClientId(_settingsAdapter.SeldenorDomain, clientId);
                }

                return result;
            }
            finally
            {
                _sessionIdSemaphore.Release();
            }
        }

        private Uri GetSessionRequestUri(Guid clientId)
        {
            // Values go through EscapeDataString, so characters like '&', '+' or spaces in the
            // login or password stay inside their own parameter, while keys are sent as written.
            // Language is sent as the number from LanguageInt, not the Language text.
            var uriBuilder = new RestApiUriBuilder
            {
                EncodeMode = UrlEncodeMode.EscapedDataString,
                ServiceVersion = SeldenorWebServiceVersion.WebAPIv2,
                WebServiceURI = _settingsAdapter.SeldenorWebserviceURL,
                Query = new Dictionary<string, string>
                {
                    { "Username", _settingsAdapter.Login },
                    { "Password", _settingsAdapter.Password },
                    { "Domain", _settingsAdapter.SeldenorDomain },
                    { "Environment", _configurationProvider.Environment },
                    { "Action", "WebAPICALL" },
                    { "Parameters", ""},
                    { "Language", _configurationProvider.LanguageInt.ToString() },
                    { "sAppName", _configurationProvider.AppName },
                    { "sAppVersion", _appInfoAdapter.AppVersion },
                    { "sClientID", clientId.ToString() },
                    { "OS", _deviceInfoAdapter.OSInfo.Type.ToString() },
                    { "sOSVersion", _deviceInfoAdapter.OSInfo.Version.ToString() }
                }
            };

            // The resulting URI points at /webapi/v2/default under the webservice URL.
            return uriBuilder.ToUri();
        }
    }
}
