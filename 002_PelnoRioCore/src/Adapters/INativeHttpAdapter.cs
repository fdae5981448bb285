/*
 * Supplies an HttpMessageHandler plus two time limits, a server timeout and a maximum execution
 * time.
 */
using MvvmCross;
using System;
using System.Net.Http;

namespace PelnoRio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface INativeHttpAdapter
    {
        HttpMessageHandler HttpMessageHandler { get; }
        TimeSpan ServerTimeout { get; }
        TimeSpan MaximumExecutionTime { get; }
    }
}
