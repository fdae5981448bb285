/*
 * A DelegatingHandler that reads the request body as a string before passing the request on, and
 * the response body after it returns, taking the character length of each. The response is
 * returned unchanged.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;

namespace PelnoRio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public class LoggingHandler : DelegatingHandler
    {
        public LoggingHandler(HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // ReadAsStringAsync loads the whole content into memory before the request continues.
            if (request.Content != null)
            {
                var content = await request.Content.ReadAsStringAsync();
                var requestLength = content.Length;
            }

            var response = await base.SendAsync(request, cancellationToken);

            if (response.Content != null)
            {
                var content = await response.Content.ReadAsStringAsync();
                var responseLength = content.Length;
            }

            return response;
        }
    }
}
