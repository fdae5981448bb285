/*
 * Callbacks for app start, resume and sleep, for implementers to handle.
 */
using MvvmCross;

namespace PelnoRio.UI.Views
{
    [Preserve(AllMembers = true)]
    public interface IAppLifecycleObserver
    {
        void OnStart();
        void OnResume();
        void OnSleep();
    }
}
