using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using AndroidX.AppCompat.App;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.Dialogs;

namespace PelnoRio.Droid.Adapters.Dialogs
{
    /// <summary>
    /// Acr's dialogs on the current activity, plus the three-button confirm: a dialog fragment on an
    /// AppCompat activity, a plain dialog on any other. The confirm answers with the text of the
    /// button pressed; Back and cancellation answer with the cancel text.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class ExtendedUserDialogsAdapter : UserDialogsImpl, IExtendedUserDialogs
    {
        public ExtendedUserDialogsAdapter(Func<Activity> getTopActivity) : base(getTopActivity)
        {
        }

        public IDisposable Confirm(ExtendedConfirmConfig config)
        {
            var activity = TopActivityFunc() ?? throw new InvalidOperationException("No activity is shown to show the dialog on");
            if (activity is AppCompatActivity appCompatActivity)
                return ShowDialog<ExtendedConfirmAppCompatDialogFragment, ExtendedConfirmConfig>(appCompatActivity, config);

            return Show(activity, () => new ExtendedConfirmBuilder().Build(activity, config));
        }

        public Task<string> ConfirmAsync(ExtendedConfirmConfig config, CancellationToken? cancelToken = default)
        {
            var tcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            var onAction = config.OnExtendedAction;
            config.OnExtendedAction = answer =>
            {
                onAction?.Invoke(answer);
                tcs.TrySetResult(answer);
            };

            var dialog = Confirm(config);
            cancelToken?.Register(() =>
            {
                dialog.Dispose();
                tcs.TrySetResult(config.CancelText);
            });
            return tcs.Task;
        }
    }
}
