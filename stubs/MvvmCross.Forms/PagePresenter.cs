// Stand-in for MvvmCross.Forms (8.x API shape); the library is not served here.
// This file: the Forms page presenter. It creates the page the views container maps to the view
// model, binds the view model to it and shows it as the page's presentation attribute says: a
// content page pushed on the shown navigation (or made the main page, with NoHistory or when there
// is none), a master/detail root, master or detail, or a modal page; each optionally wrapped in a
// NavigationPage. Closing a view model takes its page off the stack it stands on.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters
{
    public class MvxFormsPagePresenter : IMvxFormsPagePresenter
    {
        public MvxFormsPagePresenter(IMvxFormsViewPresenter platformPresenter) => PlatformPresenter = platformPresenter;

        public IMvxFormsViewPresenter PlatformPresenter { get; set; }

        protected Application FormsApplication => PlatformPresenter.FormsApplication;

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            var viewModel = (request as MvxViewModelInstanceRequest)?.ViewModelInstance
                ?? Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
            var page = (Page)System.Activator.CreateInstance(Mvx.IoCProvider.Resolve<IMvxViewsContainer>().GetViewType(viewModel.GetType()));
            page.BindingContext = viewModel;
            return ShowPage(page, page.GetType().GetCustomAttribute<MvxPagePresentationAttribute>(true));
        }

        protected virtual async Task<bool> ShowPage(Page page, MvxPagePresentationAttribute attribute)
        {
            switch (attribute)
            {
                case MvxMasterDetailPagePresentationAttribute masterDetail:
                    return await ShowMasterDetail(page, masterDetail);
                case MvxModalPresentationAttribute modal:
                    await FormsApplication.MainPage.Navigation.PushModalAsync(Wrap(page, modal));
                    return true;
                default:
                    attribute = attribute ?? new MvxContentPagePresentationAttribute { WrapInNavigationPage = true };
                    var navigation = ShownNavigationPages().FirstOrDefault();
                    if (attribute.NoHistory || navigation == null)
                        FormsApplication.MainPage = Wrap(page, attribute);
                    else
                        await navigation.PushAsync(page);
                    return true;
            }
        }

        private async Task<bool> ShowMasterDetail(Page page, MvxMasterDetailPagePresentationAttribute attribute)
        {
            if (attribute.Position == MasterDetailPosition.Root)
            {
                FormsApplication.MainPage = Wrap(page, attribute);
                return true;
            }

            if (!(FormsApplication.MainPage is MasterDetailPage root))
                return false;

            if (attribute.Position == MasterDetailPosition.Master)
                root.Master = Wrap(page, attribute);
            else if (attribute.WrapInNavigationPage && !attribute.NoHistory && root.Detail is NavigationPage detail)
                await detail.PushAsync(page);
            else
                root.Detail = Wrap(page, attribute);
            return true;
        }

        protected static Page Wrap(Page page, MvxPagePresentationAttribute attribute)
            => attribute.WrapInNavigationPage ? new NavigationPage(page) : page;

        // The navigation pages shown, the top one first: the modal pages, then the main page and
        // its detail.
        private IEnumerable<NavigationPage> ShownNavigationPages()
        {
            var main = FormsApplication.MainPage;
            var pages = main == null ? new List<Page>() : main.Navigation.ModalStack.Reverse().ToList();
            pages.Add(main);
            pages.Add((main as MasterDetailPage)?.Detail);
            return pages.OfType<NavigationPage>();
        }

        public virtual Task<bool> ChangePresentation(MvxPresentationHint hint)
            => hint is MvxClosePresentationHint close ? Close(close.ViewModelToClose) : Task.FromResult(false);

        public virtual async Task<bool> Close(IMvxViewModel viewModel)
        {
            var navigation = FormsApplication.MainPage?.Navigation;
            var modal = navigation?.ModalStack.LastOrDefault();
            if (modal != null && (modal.BindingContext == viewModel || (modal as NavigationPage)?.RootPage.BindingContext == viewModel))
            {
                await navigation.PopModalAsync();
                return true;
            }

            foreach (var navigationPage in ShownNavigationPages())
            {
                var page = navigationPage.Navigation.NavigationStack.FirstOrDefault(p => p.BindingContext == viewModel);
                if (page == null || page == navigationPage.RootPage)
                    continue;
                if (page == navigationPage.CurrentPage)
                    await navigationPage.PopAsync();
                else
                    navigationPage.Navigation.RemovePage(page);
                return true;
            }

            return false;
        }
    }
}
