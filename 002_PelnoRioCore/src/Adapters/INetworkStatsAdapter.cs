using MvvmCross;

namespace PelnoRio.Core.Adapters
{
    /// <summary>
    /// Records timing data for network calls.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface INetworkStatsAdapter
    {
        /// <summary>
        /// Track the duration of a network call.
        /// </summary>
        /// <param name="name">The name for the call, usually a controller.</param>
        /// <param name="milliseconds">The duration of the call.</param>
        void LogNetworkCall(string name, long milliseconds);
    }
}
