/*
 * Declares GET and POST helpers that return the response body already deserialized into T.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using MvvmCross;

namespace PelnoRio.Core.Services.API
{
    /// <summary>
    /// Sends GET and POST requests and deserializes the JSON response.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IHttpClientService
    {
        /// <summary>
        /// Credentials default to null and both flags to false, so a caller opts in to either
        /// behaviour per request.
        /// </summary>
        Task<T> PerformPostAsync<T>(Uri requestUri, HttpContent content, string username = null, string password = null,
            bool throwOnUnsuccessfulStatusCode = false, bool avoidResponseBuffering = false);

        Task<T> PerformGetAsync<T>(Uri requestUri, string username = null, string password = null,
            bool throwOnUnsuccessfulStatusCode = false, bool avoidResponseBuffering = false);
    }
}
