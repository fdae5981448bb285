using MvvmCross;

namespace PelnoRio.Core.Adapters
{
    /// <summary>
    /// Records how long views take to load, as INetworkStatsAdapter does for network calls.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IViewStatsAdapter
    {
        /// <summary>
        /// Track the loading time of a view.
        /// </summary>
        /// <param name="name">The name of the view, usually its page.</param>
        /// <param name="milliseconds">The time it took to load.</param>
        void LogViewLoaded(string name, long milliseconds);
    }
}
