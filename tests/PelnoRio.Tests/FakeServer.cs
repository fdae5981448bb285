using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PelnoRio.Core.Adapters;

namespace PelnoRio.Tests
{
    /// <summary>
    /// Answers the app's HTTP calls in the test's process: each route maps "host/path" to a
    /// handler; anything else is a 404. It is handed in as the platform's HTTP adapter.
    /// </summary>
    public class FakeServer : HttpMessageHandler, INativeHttpAdapter
    {
        public Dictionary<string, Func<HttpRequestMessage, HttpResponseMessage>> Routes { get; } = new();

        public List<string> Calls { get; } = new();

        public HttpMessageHandler HttpMessageHandler => this;
        public TimeSpan ServerTimeout => TimeSpan.FromSeconds(10);
        public TimeSpan MaximumExecutionTime => TimeSpan.FromSeconds(10);

        public static HttpResponseMessage Json(string json, HttpStatusCode status = HttpStatusCode.OK) =>
            new HttpResponseMessage(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var key = request.RequestUri.Host + request.RequestUri.AbsolutePath;
            Calls.Add(key);
            return Task.FromResult(Routes.TryGetValue(key, out var route) ? route(request) : new HttpResponseMessage(HttpStatusCode.NotFound));
        }
    }
}
