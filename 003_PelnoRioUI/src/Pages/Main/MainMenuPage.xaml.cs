/*
 * Serves as the menu pane of a master-detail layout. Tapping an entry makes the view model
 * activate and navigate to that entry's type, then closes the flyout. On app resume it reruns the
 * menu refresh command, and on iOS it recolors the page and list from app resources.
 */
using System;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using PelnoRio.Core.ViewModels.Main;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelnoRio.UI.Views;

namespace PelnoRio.UI.Pages.Main
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Master, WrapInNavigationPage = false)]
    public partial class MainMenuPage : MvxContentPage<MainMenuViewModel>, IAppLifecycleObserver
    {
        public MainMenuPage()
        {
            InitializeComponent();
        }

        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below fires this handler again with a null item, and this
            // return ends that second call.
            if (e.SelectedItem == null)
            {
                return;
            }

            var item = e.SelectedItem;

            // wir "de-selecten" den Menüpunkt wieder, damit der Benutzer auf diesen Punkt erneut klicken kann
            ((ListView)sender).SelectedItem = null;

            if (item is MainMenuItemViewModel vm)
            {
                ViewModel.ActivateMenuItem(vm.Type, andNavigate: true);

                // The menu only closes when the page's direct parent is a FlyoutPage.
                if (Parent is FlyoutPage page)
                {
                    page.IsPresented = false;
                }
            }
        }

        public void OnResume()
        {
            ViewModel.RefreshMenuCommand.Execute();
        }

        public void OnSleep()
        { }

        public void OnStart()
        { }

        protected override void OnSizeAllocated(double width, double height)
        {
            // The colors are applied only on iOS, and again on every size allocation, such as
            // after a rotation.
            if (Device.RuntimePlatform == Device.iOS)
            {
                BackgroundColor = (Color)Application.Current.Resources["ColorEffectBorder"];
                listViewMenu.BackgroundColor = (Color)Application.Current.Resources["ColorBackgroundLight"];
            }

            base.OnSizeAllocated(width, height);
        }
    }
}
