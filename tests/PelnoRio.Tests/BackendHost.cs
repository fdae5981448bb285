using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace PelnoRio.Tests
{
    /// <summary>The Backend stand-in, started in the test's process on a free loopback port.</summary>
    public sealed class BackendHost : IDisposable
    {
        private readonly WebApplication _backend = Backend.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });

        public BackendHost() => _backend.StartAsync().GetAwaiter().GetResult();

        public string Url => _backend.Urls.First();

        public void Dispose() => _backend.DisposeAsync().AsTask().GetAwaiter().GetResult();
    }
}
