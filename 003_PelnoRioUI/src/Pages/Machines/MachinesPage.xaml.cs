/*
 * Shows a machine list with a details area and adapts it to the device idiom. On tablets it adds
 * toolbar buttons bound to the view model's report commands, sizes the grid's first column from
 * the page width, and switches between a details view and a placeholder. On phones it opens the
 * details view model as a separate page through the navigation service. Once the view model is
 * set, visibility is evaluated once and then again on every change of DetailsViewModel.
 */
using System.ComponentModel;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Navigation;
using PelnoRio.Core.ViewModels.Machines;
using PelnoRio.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Machines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true)]
    [Preserve(AllMembers = true)]
    public partial class MachinesPage
    {
        public MachinesPage()
        {
            InitializeComponent();

            // Only tablets get these toolbar buttons; on phones the constructor adds nothing
            // beyond the XAML.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                var openReportButton = new ExtendedToolbarItem
                {
                    IconImageSource = (FontImageSource)Application.Current.Resources["ToolbarIconOpen"]
                };
                // These bindings resolve against the page's binding context, so label, command and
                // visibility all follow the view model.
                openReportButton.SetBinding(MenuItem.TextProperty, "Resources[MachinesPageButtonOpenReport]");
                openReportButton.SetBinding(MenuItem.CommandProperty, "OpenReportCommand");
                openReportButton.SetBinding(ExtendedToolbarItem.IsVisibleProperty, "CanOpenExistingReport");

                var saveReportButton = new ExtendedToolbarItem
                {
                    IconImageSource = (FontImageSource)Application.Current.Resources["ToolbarIconPlus"]
                };
                saveReportButton.SetBinding(MenuItem.TextProperty, "Resources[MachinesPageButtonCreateReport]");
                saveReportButton.SetBinding(MenuItem.CommandProperty, "NewReportCommand");
                saveReportButton.SetBinding(ExtendedToolbarItem.IsVisibleProperty, "CanCreateReports");

                ToolbarItems.Add(openReportButton);
                ToolbarItems.Add(saveReportButton);
            }
        }

        /// <summary>
        /// Cached last non-zero size; a repeated allocation with the same size skips recomputing
        /// the menu column.
        /// </summary>
        double _lastWidth;
        double _lastHeight;

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            InvalidateDetailsViewVisibility();

            ViewModel.PropertyChanged += Handle_ViewModelPropertyChanged;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Zero or negative sizes are passed on without updating the cache or the grid.
            if (width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            if (_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            _lastWidth = width;
            _lastHeight = height;

            // The first column holds the menu, and its width is derived from the whole page width.
            tabletGrid.ColumnDefinitions[0].Width = ViewSizeExtensions.CalculateMenuWidth(_lastWidth);

            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.Idiom == TargetIdiom.Phone)
            {
                // On a phone, returning to the list clears a leftover selection while a details
                // view model exists.
                if (ViewModel.DetailsViewModel != null && ViewModel.ListViewModel.SelectedItem != null)
                {
                    ViewModel.ListViewModel.SelectedItem = null;
                }
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                // Re-runs the existing-report check each time the tablet page appears, so the
                // details pane's report state is refreshed.
                ViewModel.DetailsViewModel?.InvalidateExistingReportCommand.Execute(null);
            }
        }

        void Handle_ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DetailsViewModel changes matter here; other property changes are ignored.
            if (e.PropertyName == nameof(ViewModel.DetailsViewModel))
            {
                InvalidateDetailsViewVisibility();
            }
        }

        void InvalidateDetailsViewVisibility()
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // Exactly one of the details view and the placeholder is visible at a time.
                tabletDetailsView.IsVisible = (ViewModel.DetailsViewModel != null);
                tabletDetailsPlaceholder.IsVisible = (ViewModel.DetailsViewModel == null);

                ViewModel.DetailsViewModel?.InvalidateExistingReportCommand.Execute(null);
            }
            else if (Device.Idiom == TargetIdiom.Phone)
            {
                var vm = ViewModel.DetailsViewModel;
                if (vm != null)
                {
                    // Every non-null DetailsViewModel is navigated to as its own page; null leaves
                    // the phone on the list.
                    Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate(vm);
                }
            }
        }
    }
}
