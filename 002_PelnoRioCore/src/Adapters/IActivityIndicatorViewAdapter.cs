/*
 * Declares a single read-write running flag that an implementing class maps onto an activity
 * indicator.
 */
using MvvmCross;

namespace PelnoRio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IActivityIndicatorViewAdapter
    {
        bool IsRunning { get; set; }
    }
}
