/*
 * Owns the single HttpClient that every request from this service goes through. The constructor
 * builds it on the handler from INativeHttpAdapter, sets a user agent from device and app info and
 * applies the adapter's timeout. Each public method builds a fresh HttpRequestMessage and adds a
 * Basic Authorization header only when both username and password are non-null. It sends the
 * message with a completion option chosen by avoidResponseBuffering and throws on a non-success
 * status if asked. The two typed methods pass the body stream to IJsonConverterService; the other
 * two return the raw stream or the whole response.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using MvvmCross;
using PelnoRio.Core.Adapters;
using Seldenor.HttpClient.Extensions.Core;
using Xamarin.Essentials.Interfaces;

namespace PelnoRio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public class HttpClientService : IHttpClientService
    {
        /// <summary>
        /// Created once per service instance and reused for all requests, so the handler, user
        /// agent and timeout set below apply to every call.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly IJsonConverterService _jsonConverterService;

        public HttpClientService(
            IJsonConverterService jsonConverterService,
            INativeHttpAdapter httpAdapter,
            IDeviceInfo deviceInfo,
            IAppInfo appInfo)

        {

            var handler = httpAdapter.HttpMessageHandler;

            _httpClient = new HttpClient(handler);
            _httpClient.SetUserAgent(deviceInfo, appInfo);

            // HttpClient.Timeout bounds each SendAsync call; when it elapses, the awaited task is
            // cancelled with TaskCanceledException.
            _httpClient.Timeout = httpAdapter.ServerTimeout;

            _jsonConverterService = jsonConverterService;
        }

        #region Private

        /// <summary>
        /// Basic credentials are the base64 of UTF-8 "username:password"; for "u" and "p" the
        /// header becomes "Basic dTpw".
        /// </summary>
        private AuthenticationHeaderValue GetAuthHeader(string username, string password)
        {
            return new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{username}:{password}")));
        }

        /// <summary>
        /// ResponseHeadersRead lets SendAsync finish once headers arrive and leaves the body to be
        /// read from the stream; ResponseContentRead buffers the whole body before SendAsync
        /// completes.
        /// </summary>
        private HttpCompletionOption GetCompletionOption(bool avoidResponseBuffering)
        {
            return avoidResponseBuffering ? HttpCompletionOption.ResponseHeadersRead : HttpCompletionOption.ResponseContentRead;
        }

        #endregion

        #region IHttpClientService

        public async Task<T> PerformPostAsync<T>(Uri requestUri, HttpContent content, string username = null, string password = null,
            bool throwOnUnsuccessfulStatusCode = false, bool avoidResponseBuffering = false)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, requestUri);

            // If either value is null, no header is set and the request goes without credentials.
            if (username != null && password != null)
            {
                request.Headers.Authorization = GetAuthHeader(username, password);
            }

            request.Content = content;

            var response = await _httpClient.SendAsync(request, GetCompletionOption(avoidResponseBuffering));

            // When the flag is false, the body of a non-success reply is still passed to the
            // deserializer as T.
            if (throwOnUnsuccessfulStatusCode)
            {
                response.EnsureSuccessStatusCode();
            }

            // The body stream is disposed once deserialization returns, whether it succeeded or
            // threw.
            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                return _jsonConverterService.Deserialize<T>(stream);
            }
        }

        public async Task<T> PerformGetAsync<T>(Uri requestUri, string username = null, string password = null,
            bool throwOnUnsuccessfulStatusCode = false, bool avoidResponseBuffering = false)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);

            if (username != null && password != null)
            {
                request.Headers.Authorization = GetAuthHeader(username, password);
            }

            var response = await _httpClient.SendAsync(request, GetCompletionOption(avoidResponseBuffering));

            if (throwOnUnsuccessfulStatusCode)
            {
                response.EnsureSuccessStatusCode();
            }

            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                return _jsonConverterService.Deserialize<T>(stream);
            }
        }

        public async Task<Stream> GetContentStreamAsync(Uri requestUri, string username = null, string password = null,
            bool throwOnUnsuccessfulStatusCode = false, bool avoidResponseBuffering = false)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);

            if (username != null && password != null)
            {
                request.Headers.Authorization = GetAuthHeader(username, password);
            }

            var response = await _httpClient.SendAsync(request, GetCompletionOption(avoidResponseBuffering));

            if (throwOnUnsuccessfulStatusCode)
            {
                response.EnsureSuccessStatusCode();
            }

            // Returns the open body stream; the caller owns it and must dispose it, and with
            // avoidResponseBuffering its data may still be arriving.
            return await response.Content.ReadAsStreamAsync();
        }

        public async Task<HttpResponseMessage> GetHttpResponseAsync(Uri requestUri, string username = null, string password = null,
            bool throwOnUnsuccessfulStatusCode = false, bool avoidResponseBuffering = false)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);

            if (username != null && password != null)
            {
                request.Headers.Authorization = GetAuthHeader(username, password);
            }

            var response = await _httpClient.SendAsync(request, GetCompletionOption(avoidResponseBuffering));

            if (throwOnUnsuccessfulStatusCode)
            {
                response.EnsureSuccessStatusCode();
            }

            // The response is returned undisposed so the caller can read status, headers and
            // content; disposing it is the caller's job.
            return response;
        }

        #endregion
    }
}
