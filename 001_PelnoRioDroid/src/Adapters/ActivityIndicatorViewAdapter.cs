using Android.App;
using PelnoRio.Core.Adapters;
using Xamarin.Essentials;

namespace PelnoRio.Droid.Adapters
{
    /// <summary>
    /// While running, an indeterminate progress dialog without text covers the current activity;
    /// it cannot be cancelled by the user, only by setting IsRunning to false.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class ActivityIndicatorViewAdapter : IActivityIndicatorViewAdapter
    {
        private ProgressDialog _dialog;
        private bool _isRunning;

        public bool IsRunning
        {
            get => _isRunning;
            set
            {
                if (_isRunning == value)
                    return;
                _isRunning = value;
                var activity = Platform.CurrentActivity;
                activity?.RunOnUiThread(() =>
                {
                    if (value && _dialog == null)
                    {
                        _dialog = new ProgressDialog(activity) { Indeterminate = true };
                        _dialog.SetCancelable(false);
                        _dialog.Show();
                    }
                    else if (!value && _dialog != null)
                    {
                        _dialog.Dismiss();
                        _dialog = null;
                    }
                });
            }
        }
    }
}
