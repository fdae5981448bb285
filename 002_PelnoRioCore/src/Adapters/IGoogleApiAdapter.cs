/*
 * Exposes a read-only API key string supplied by the implementing class.
 */
using MvvmCross;

namespace PelnoRio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IGoogleApiAdapter
    {
        string ApiKey { get; }
    }
}
