// Stand-in for MvvmCross.Forms (8.x API shape); the library is not served here.
// This file: the Forms application base and the page bases. A page's ViewModel is its
// BindingContext; setting one calls OnViewModelSet, and appearing/disappearing are passed on to
// the view model's lifecycle (ViewAppearing, ViewAppeared, ViewDisappearing, ViewDisappeared).
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Core
{
    public class MvxFormsApplication : Application
    {
    }
}

namespace MvvmCross.Forms.Views
{
    public interface IMvxPage
    {
        IMvxViewModel ViewModel { get; }
    }

    public static class MvxPageLifecycle
    {
        public static void Appearing(IMvxViewModel viewModel)
        {
            viewModel?.ViewAppearing();
            viewModel?.ViewAppeared();
        }

        public static void Disappearing(IMvxViewModel viewModel)
        {
            viewModel?.ViewDisappearing();
            viewModel?.ViewDisappeared();
        }
    }

    public class MvxContentPage<TViewModel> : ContentPage, IMvxPage where TViewModel : class, IMvxViewModel
    {
        public TViewModel ViewModel
        {
            get => BindingContext as TViewModel;
            set => BindingContext = value;
        }

        IMvxViewModel IMvxPage.ViewModel => ViewModel;

        protected virtual void OnViewModelSet() { }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (ViewModel != null)
                OnViewModelSet();
        }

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

    public class MvxMasterDetailPage<TViewModel> : MasterDetailPage, IMvxPage where TViewModel : class, IMvxViewModel
    {
        public TViewModel ViewModel
        {
            get => BindingContext as TViewModel;
            set => BindingContext = value;
        }

        IMvxViewModel IMvxPage.ViewModel => ViewModel;

        protected virtual void OnViewModelSet() { }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (ViewModel != null)
                OnViewModelSet();
        }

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
}
