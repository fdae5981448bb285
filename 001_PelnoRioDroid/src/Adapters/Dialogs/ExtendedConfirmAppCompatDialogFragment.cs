/*
 * Hosts the extended confirm dialog in an AppCompat dialog fragment; ExtendedConfirmBuilder builds
 * the dialog and the Back key acts as the cancel choice.
 */
using Acr.UserDialogs.Builders;
using Acr.UserDialogs.Fragments;
using Android.App;
using Android.Content;
using Android.Views;
using MvvmCross;
using PelnoRio.Core.Models.Dialogs;
using Xamarin.Essentials;
using Debug = System.Diagnostics.Debug;

namespace PelnoRio.Droid.Adapters.Dialogs
{
    [Preserve(AllMembers = true)]
    public class ExtendedConfirmAppCompatDialogFragment : AbstractAppCompatDialogFragment
        <ExtendedConfirmConfig>
    {
        protected override void OnKeyPress(object sender, DialogKeyEventArgs args)
        {
            base.OnKeyPress(sender, args);
            // Keys other than Back get only the base handling.
            if (args.KeyCode != Keycode.Back)
                return;

            args.Handled = true;
            // Back reports CancelText, the same value as tapping the negative button, and then
            // closes the dialog; Handled stops the default back behavior.
            Config?.OnExtendedAction?.Invoke(Config?.CancelText);
            Dismiss();
        }

        protected override Dialog CreateDialog(ExtendedConfirmConfig config)
            => new ExtendedConfirmBuilder().Build(this.AppCompatActivity, config);
    }
}
