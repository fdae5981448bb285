// Stand-in for Rg.Plugins.Popup (not served here): the popup page base. A popup is a content page
// shown over the current page; here it has no animation, so the end of its appearing animation is
// signalled as soon as it appears.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty HasSystemPaddingProperty =
            BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public bool HasSystemPadding
        {
            get => (bool)GetValue(HasSystemPaddingProperty);
            set => SetValue(HasSystemPaddingProperty, value);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            OnAppearingAnimationEnd();
        }

        protected virtual void OnAppearingAnimationEnd() { }

        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;
    }
}
