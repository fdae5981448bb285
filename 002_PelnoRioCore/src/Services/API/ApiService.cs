/*
 * Sends account, license, version, tracker and generic function calls as HTTP requests. Each
 * method gets a URI from the injected ISeldenorUriBuilder or builds one with RestApiUriBuilder.
 * Where a request model is given, it is serialized to a UTF-8 JSON body. The URI and body go to
 * IHttpClientService, which sends the request, checks the status and deserializes the reply. Every
 * call passes throwOnUnsuccessfulStatusCode: true, so a non-success status ends the returned task
 * with an exception instead of a deserialized body. Only the tracker calls and
 * ExecuteFunctionAsync pass username and password for Basic authentication.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MvvmCross;
using Newtonsoft.Json;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Tracker;

namespace PelnoRio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public sealed class ApiService : IApiService
    {
        /// <summary>
        /// Shared by every method in this class: it builds the request, applies the status check
        /// and turns the JSON reply into the typed result.
        /// </summary>
        private readonly IHttpClientService _httpClientService;
        private readonly ISeldenorUriBuilder _uriBuilder;

        public ApiService(IHttpClientService httpClientService, ISeldenorUriBuilder uriBuilder)
        {
            _httpClientService = httpClientService;
            _uriBuilder = uriBuilder;
        }

        public Task<LoginResponseModel> LogInAsync(LoginRequestModel request)
        {
            var requestUri = _uriBuilder.UriForLogin;

            // Serialized with Newtonsoft.Json default settings and sent as application/json; no
            // username or password is passed, so the POST carries no Authorization header.
            var data = JsonConvert.SerializeObject(request);
            var content = new StringContent(data, Encoding.UTF8, "application/json");

            return _httpClientService.PerformPostAsync<LoginResponseModel>(new Uri(requestUri), content,
                throwOnUnsuccessfulStatusCode: true);
        }

        public Task<LicenseResponseModel> GetLicenseInfoAsync(string kundenNr, Guid userGuid)
        {
            var requestUri = _uriBuilder.UriForLicenseInfo(kundenNr, userGuid, true);
            // Plain GET without credentials; kundenNr and userGuid reach the server only through
            // the URI built above.
            return _httpClientService.PerformGetAsync<LicenseResponseModel>(new Uri(requestUri),
                throwOnUnsuccessfulStatusCode: true);
        }

        public Task<UserPasswordLostResponseModel> ResetPasswordAsync(UserPasswordLostRequestModel request)
        {
            var requestUri = _uriBuilder.UriForPasswordReset;

            var data = JsonConvert.SerializeObject(request);
            var content = new StringContent(data, Encoding.UTF8, "application/json");

            return _httpClientService.PerformPostAsync<UserPasswordLostResponseModel>(new Uri(requestUri), content,
                throwOnUnsuccessfulStatusCode: true);
        }

        public Task<UsergroupResponseModel> GetUsergroupAsync(string kundenNr, string username, string password, string domain)
        {
            // The URI is built from kundenNr, username, domain and the literal "USER_ROLES"; the
            // GET below is sent without an Authorization header.
            var requestUri = _uriBuilder.UriForUsergroup(kundenNr, username, domain, "USER_ROLES");
            return _httpClientService.PerformGetAsync<UsergroupResponseModel>(new Uri(requestUri),
                throwOnUnsuccessfulStatusCode: true);
        }

        public Task<MySeldenorRestApiVersionResponse> GetServerVersionAsync(string webserviceUrl)
        {
            var requestUri = _uriBuilder.UriForMySeldenorVersion(webserviceUrl);

            return _httpClientService.PerformGetAsync<MySeldenorRestApiVersionResponse>(new Uri(requestUri),
                throwOnUnsuccessfulStatusCode: true);
        }

        public Task<TrackerCurrentPositionResponseModel> GetCurrentPositionAsync(string addressNr, string username,
            string password, string domain)
        {
            // Only addressNr and domain go into the URI; the credentials travel separately as a
            // Basic Authorization header on the GET.
            var requestUri = _uriBuilder.UriForTrackerCurrentPositions(addressNr, domain);

            return _httpClientService.PerformGetAsync<TrackerCurrentPositionResponseModel>(new Uri(requestUri), username, password,
                throwOnUnsuccessfulStatusCode: true);
        }

        public Task<PositionDataMobileResponseModel> GetPositionDataMobileAsync(string addressNr,
            string usergroupMaster, string username, string password, string domain)
        {
            // addressNr, domain, the literal true and usergroupMaster all go to the URI builder;
            // username and password again become a Basic header.
            var requestUri = _uriBuilder.UriForPositionDataMobile(addressNr, domain, true, usergroupMaster);

            return _httpClientService.PerformGetAsync<PositionDataMobileResponseModel>(new Uri(requestUri), username, password,
                throwOnUnsuccessfulStatusCode: true);
        }

        #region SeldenorWebServices API

        /// <summary>
        /// Generic entry point used by ApiServiceExtensions. The function name becomes the
        /// "sFunction" query entry, followed by any extra query pairs. A non-null httpContent makes
        /// the call an authenticated POST; otherwise it is an authenticated GET.
        /// </summary>
        public Task<TResponse> ExecuteFunctionAsync<TResponse>(
            string webserviceUrl,
            string username, string password, string domain,
            string function,
            IDictionary<string, string> query = null,
            HttpContent httpContent = null,
            bool isLargeResponseExpected = false)
        {
            // "sFunction" is added first, so a query key also named "sFunction" makes
            // Dictionary.Add throw ArgumentException before any request is sent.
            var parameters = new Dictionary<string, string>
            {
                { "sFunction", function },
            };

            if (query != null)
            {
                foreach (var item in query)
                {
                    parameters.Add(item.Key, item.Value);
                }
            }

            // Query values reach the builder with UrlEncodeMode.None; GetWerkstattFileAsync
            // URL-encodes its FileName value itself before calling.
            var uriBuilder = new RestApiUriBuilder
            {
                EncodeMode = UrlEncodeMode.None,
                WebServiceURI = webserviceUrl,
                ServiceVersion = SeldenorWebServiceVersion.WebAPIv1,
                Domain = domain,
                Query = parameters
            };

            var requestUri = uriBuilder.ToUri();

            // GET path: isLargeResponseExpected is not forwarded here, so HttpClientService uses
            // its default of reading the full body.
            if (httpContent == null)
            {
                return _httpClientService.PerformGetAsync<TResponse>(
                    requestUri, username, password,
                    throwOnUnsuccessfulStatusCode: true);
            }

            // POST path: isLargeResponseExpected becomes avoidResponseBuffering, letting
            // HttpClientService stream the reply instead of buffering it first.
            return _httpClientService.PerformPostAsync<TResponse>(
                requestUri, httpContent, username, password,
                throwOnUnsuccessfulStatusCode: true,
                avoidResponseBuffering: isLargeResponseExpected);
        }

        #endregion
    }
}
