using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("PelnoRio")]
[assembly: ExportEffect(typeof(PelnoRio.Droid.Effects.LongTapEffect), "LongTapEffect")]

namespace PelnoRio.Droid.Effects
{
    /// <summary>
    /// Platform side of PelnoRio.UI.Effects.LongTapEffect: a long click on the element's view runs
    /// the element's LongTapCommand with its LongTapCommandParameter, when it can execute.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class LongTapEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            Container.LongClickable = true;
            Container.LongClick += OnLongClick;
        }

        protected override void OnDetached()
        {
            Container.LongClick -= OnLongClick;
        }

        private void OnLongClick(object sender, Android.Views.View.LongClickEventArgs e)
        {
            var command = UI.Effects.LongTapEffect.GetCommand(Element);
            var parameter = UI.Effects.LongTapEffect.GetCommandParameter(Element);
            e.Handled = command != null;
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
