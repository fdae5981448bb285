/*
 * Builds a non-cancelable alert dialog with three buttons from an ExtendedConfirmConfig, in an
 * AppCompat form and a framework form with the same setup.
 */
using Acr.UserDialogs.Builders;
using Android.App;
using AndroidX.AppCompat.App;
using MvvmCross;
using PelnoRio.Core.Models.Dialogs;

namespace PelnoRio.Droid.Adapters.Dialogs
{
    [Preserve(AllMembers = true)]
    public class ExtendedConfirmBuilder : IAlertDialogBuilder<ExtendedConfirmConfig>
    {
        /// <summary>
        /// A null AndroidStyleId becomes 0, so the builder uses its default alert theme. Each
        /// button passes its own text to OnExtendedAction, so the caller tells choices apart by
        /// text, and two buttons with equal text cannot be told apart. With SetCancelable(false),
        /// outside touches and Back do not dismiss the dialog on their own.
        /// </summary>
        public Dialog Build(AppCompatActivity activity, ExtendedConfirmConfig config)
            => new AndroidX.AppCompat.App.AlertDialog.Builder(activity, config.AndroidStyleId ?? default(int))
                .SetCancelable(false)
                .SetMessage(config.Message)
                .SetTitle(config.Title)
                .SetPositiveButton(config.OkText, (s, a) => config.OnExtendedAction(config.OkText))
                .SetNegativeButton(config.CancelText, (s, a) => config.OnExtendedAction(config.CancelText))
                .SetNeutralButton(config.NeutralButtonText, (s, a) => config.OnExtendedAction(config.NeutralButtonText))
                .Create();

        /// <summary>
        /// Framework AlertDialog counterpart for activities that are not AppCompat, with the same
        /// options.
        /// </summary>
        public Dialog Build(Activity activity, ExtendedConfirmConfig config)
            => new Android.App.AlertDialog.Builder(activity, config.AndroidStyleId ?? default(int))
                .SetCancelable(false)
                .SetMessage(config.Message)
                .SetTitle(config.Title)
                .SetPositiveButton(config.OkText, (s, a) => config.OnExtendedAction(config.OkText))
                .SetNegativeButton(config.CancelText, (s, a) => config.OnExtendedAction(config.CancelText))
                .SetNeutralButton(config.NeutralButtonText, (s, a) => config.OnExtendedAction(config.NeutralButtonText))
                .Create();
    }
}
