/*
 * Xamarin.Forms page for the maintenance view model that shows details in a split layout on
 * tablets and as a separate page on phones. On tablets, the constructor adds open-report and
 * new-report toolbar items bound to the view model, and size changes resize the first column of
 * tabletGrid. On phones, a non-null DetailsViewModel is navigated to through the MvvmCross
 * navigation service. From OnViewModelSet onward, changes to DetailsViewModel rerun the same
 * visibility logic. OnAppearing either clears the phone list selection or has the tablet details
 * re-run its existing-report invalidation.
 */
using System.ComponentModel;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Navigation;
using PelnoRio.Core.ViewModels.Maintenance;
using PelnoRio.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static PelnoRio.UI.Views.ViewSizeExtensions;

namespace PelnoRio.UI.Pages.Maintenance
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = true, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class MaintenancePage : MvxContentPage<MaintenanceViewModel>
    {
        /// <summary>
        /// Last positive size handled, kept so repeated calls with an identical size skip the
        /// column update; the initial zeros can never match, because non-positive sizes return
        /// early.
        /// </summary>
        private double _lastWidth;
        private double _lastHeight;

        public MaintenancePage()
        {
            InitializeComponent();

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                var openReportItem = new ExtendedToolbarItem
                {
                    IconImageSource = (FontImageSource)Application.Current.Resources["ToolbarIconOpen"],
                };
                // Paths resolve against the page's binding context: the label comes through the
                // Resources indexer, and visibility comes from CanOpenExistingReport, or
                // CanCreateReports for the second item.
                openReportItem.SetBinding(MenuItem.TextProperty, "Resources[MaintenancePageButtonOpenReport]");
                openReportItem.SetBinding(MenuItem.CommandProperty, nameof(ViewModel.OpenReportCommand));
                openReportItem.SetBinding(ExtendedToolbarItem.IsVisibleProperty, "CanOpenExistingReport");

                var newReportItem = new ExtendedToolbarItem
                {
                    IconImageSource = (FontImageSource)Application.Current.Resources["ToolbarIconPlus"],
                };
                newReportItem.SetBinding(MenuItem.TextProperty, "Resources[MaintenancePageButtonCreateReport]");
                newReportItem.SetBinding(MenuItem.CommandProperty, nameof(ViewModel.NewReportCommand));
                newReportItem.SetBinding(ExtendedToolbarItem.IsVisibleProperty, "CanCreateReports");

                ToolbarItems.Add(openReportItem);
                ToolbarItems.Add(newReportItem);
            }
        }

        #region Life cycle

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // Applies the current details state once before subscribing, so a details view model
            // that already exists is shown on tablets or navigated to on phones; later changes
            // arrive through Handle_ViewModelPropertyChanged.
            InvalidateDetailsViewVisibility();

            ViewModel.PropertyChanged += Handle_ViewModelPropertyChanged;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Non-positive sizes are passed to the base but not recorded, so the next real size is
            // always treated as new.
            if (width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            // iOS bug workaround: sometimes OnSizeAllocated is called multiple times with the same size.
            // This is definitely a race condition in Xamarin.Forms but there's an easy workaround in cases such as this one.
            if (_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            _lastWidth = width;
            _lastHeight = height;

            // Update the column definitions.
            tabletGrid.ColumnDefinitions[0].Width = _lastWidth.CalculateMenuWidth();

            // Continue!
            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.Idiom == TargetIdiom.Phone)
            {
                // When both details and a selection exist, the page is reappearing after the
                // details page; the selection is cleared and the method returns, skipping the
                // tablet branch.
                if (ViewModel.DetailsViewModel is not null &&
                    ViewModel.ListViewModel.SelectedItem is not null)
                {
                    ViewModel.ListViewModel.SelectedItem = null;
                    return;
                }
            }

            // Invalidate existing report.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // Runs on every appearance, not only on details changes, so the tablet details
                // repeat their existing-report invalidation each time the page is shown.
                if (ViewModel.DetailsViewModel is { } detailsViewModel)
                {
                    detailsViewModel.InvalidateExistingReportCommand.Execute(null);
                }
            }
        }

        #endregion

        #region Main methods

        private void Handle_ViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.DetailsViewModel))
            {
                InvalidateDetailsViewVisibility();
            }
        }

        private void InvalidateDetailsViewVisibility()
        {
            // Handle visibility of the details views.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // The two views are set to opposite values, so either the details view or the
                // placeholder is visible, never both.
                tabletDetailsView.IsVisible = ViewModel.DetailsViewModel is not null;
                tabletDetailsPlaceholder.IsVisible = ViewModel.DetailsViewModel is null;

                if (ViewModel.DetailsViewModel is { } detailsViewModel)
                {
                    detailsViewModel.InvalidateExistingReportCommand.Execute(null);
                }
            }
            else if (Device.Idiom == TargetIdiom.Phone)
            {
                if (ViewModel.DetailsViewModel is { } detailsViewModel)
                {
                    // Assumes the IoC provider has been initialised; the task returned by Navigate
                    // is not awaited.
                    Mvx.IoCProvider!
                       .Resolve<IMvxNavigationService>()
                       .Navigate(detailsViewModel);
                }
            }
        }

        #endregion
    }
}
