// Stand-in for Seldenor.ModalPopup.MvvmCross (the maker's library, not served here): MvvmCross
// popup pages. MvxPopupPage is a popup whose ViewModel is its BindingContext, with the view model
// lifecycle of MvvmCross' pages; MvxModalPopupPage shows its InnerContent (the XAML content) as the
// page content. The presentation attribute marks a page to be shown as a modal popup.
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Seldenor.ModalPopup.Views
{
    public class MvxPopupPage<TViewModel> : PopupPage, IMvxPage where TViewModel : class, IMvxViewModel
    {
        public TViewModel ViewModel
        {
            get => BindingContext as TViewModel;
            set => BindingContext = value;
        }

        IMvxViewModel IMvxPage.ViewModel => ViewModel;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MvxPageLifecycle.Appearing(ViewModel);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MvxPageLifecycle.Disappearing(ViewModel);
        }
    }

    [ContentProperty(nameof(InnerContent))]
    public class MvxModalPopupPage<TViewModel> : MvxPopupPage<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public static readonly BindableProperty InnerContentProperty = BindableProperty.Create(nameof(InnerContent), typeof(View),
            typeof(MvxModalPopupPage<TViewModel>), propertyChanged: (page, _, content) => ((ContentPage)page).Content = (View)content);

        public View InnerContent
        {
            get => (View)GetValue(InnerContentProperty);
            set => SetValue(InnerContentProperty, value);
        }
    }
}

namespace Seldenor.ModalPopup.MvvmCross.Attributes
{
    public class MvxModalPopupPagePresentationAttribute : MvxPagePresentationAttribute
    {
    }
}
