/*
 * Declares a read-only application version string supplied by the implementing class.
 */
using MvvmCross;

namespace PelnoRio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IAppInfoAdapter
    {
        string AppVersion { get; }
    }
}
