/*
 * Reports screen that adapts to device idiom and follows ReportsViewModel.DetailsViewModel. On
 * tablets the constructor adds delete and submit toolbar items bound to the view model, the first
 * grid column is resized from the page width, and the details view or its placeholder is shown
 * depending on whether a details view model exists. On phones a newly set details view model
 * triggers navigation instead. OnViewModelSet applies the initial state and then listens for
 * DetailsViewModel changes. OnAppearing and OnDisappearing attach and detach the keyboard handler
 * in pairs.
 */
using System.ComponentModel;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using PelnoRio.Core.Services;
using PelnoRio.Core.ViewModels;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Reports
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	[MvxMasterDetailPagePresentation (MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = true, WrapInNavigationPage = true)]
	[Preserve (AllMembers = true)]
	public partial class ReportsPage : MvxContentPage<ReportsViewModel>
	{
		/// <summary>
		/// Last size handled by OnSizeAllocated. Both start at zero, so the first positive size
		/// always gets past the equality check and sets the column width.
		/// </summary>
		double _lastWidth;
		double _lastHeight;

		public ReportsPage ()
		{
			InitializeComponent();

			if (Device.Idiom == TargetIdiom.Tablet)
			{
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS tablets an unlabelled item with the same CanDelete binding is added
                    // before the delete button, so the two show and hide together.
                    var deleteSpacerItem = new ExtendedToolbarItem();
                    deleteSpacerItem.SetBinding(ExtendedToolbarItem.IsVisibleProperty, "CanDelete");
                    ToolbarItems.Add(deleteSpacerItem);
                }

                var deleteItem = new ExtendedToolbarItem
                {
                    IconImageSource = (FontImageSource)Application.Current.Resources["ToolbarIconTrash"]
                };
                // The label is read through the view model's Resources indexer with this key. The
                // submit item uses the same scheme.
                deleteItem.SetBinding(MenuItem.TextProperty, "Resources[ServiceEditFormPageButtonDelete]");
                deleteItem.SetBinding(MenuItem.CommandProperty, "DeleteCommand");
                deleteItem.SetBinding(ExtendedToolbarItem.IsVisibleProperty, "CanDelete");
                ToolbarItems.Add(deleteItem);

                if (Device.RuntimePlatform == Device.iOS)
                {
                    var submitSpacerItem = new ExtendedToolbarItem();
                    submitSpacerItem.SetBinding(ExtendedToolbarItem.IsVisibleProperty, "CanSubmit");
                    ToolbarItems.Add(submitSpacerItem);
                }

                var submitItem = new ExtendedToolbarItem
                {
                    IconImageSource = (FontImageSource)Application.Current.Resources["ToolbarIconUpload"]
                };
                submitItem.SetBinding(MenuItem.TextProperty, "Resources[ServiceEditFormPageButtonSubmit]");
                submitItem.SetBinding(MenuItem.CommandProperty, "SubmitCommand");
                submitItem.SetBinding(ExtendedToolbarItem.IsVisibleProperty, "CanSubmit");
                ToolbarItems.Add(submitItem);
            }
		}

		protected override void OnViewModelSet ()
		{
			base.OnViewModelSet ();

			// Runs once before subscribing, because a DetailsViewModel that is already set would
			// otherwise never update the layout or trigger navigation.
			InvalidateDetailsViewVisibility ();

			ViewModel.PropertyChanged += Handle_ViewModelPropertyChanged;
		}

		protected override void OnSizeAllocated (double width, double height)
		{
			// Zero or negative sizes are handed to the base class without touching the grid or the
			// stored size.
			if (width <= 0 || height <= 0)
			{
				base.OnSizeAllocated (width, height);
				return;
			}

			// A repeated allocation of the same size is skipped, so the menu column is only
			// recalculated when width or height actually changes.
			if (_lastWidth == width && _lastHeight == height)
			{
				base.OnSizeAllocated (width, height);
				return;
			}

			_lastWidth = width;
			_lastHeight = height;

            tabletGrid.ColumnDefinitions[0].Width = _lastWidth.CalculateMenuWidth();

            base.OnSizeAllocated (width, height);
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			if (Device.Idiom == TargetIdiom.Phone)
			{
				if (ViewModel.DetailsViewModel != null && ViewModel.ListViewModel.SelectedItem != null)
                {
                    // Get rid of the selected report, so that we don't
                    // navigate towards the same report the second time.
                    ViewModel.ListViewModel.SelectedItem = null;
                }
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                // The null-conditional skips this command when no report is open.
                ViewModel.DetailsViewModel?.InvalidateLastOpenedEmployeeDetailCommand.Execute(null);

				// Subscribed on every appearance and removed in OnDisappearing. The pair must stay
				// balanced, or the handler would run once per extra subscription.
				ViewModel.VirtualKeyboardAdapter.Appearing += tabletDetailsView.OnVirtualKeyboardAdapterAppearing;
			}
		}

		protected override void OnDisappearing ()
        {
            base.OnDisappearing ();

			if (Device.Idiom == TargetIdiom.Tablet)
                ViewModel.VirtualKeyboardAdapter.Appearing -= tabletDetailsView.OnVirtualKeyboardAdapterAppearing;
        }

		void Handle_ViewModelPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof (ReportsViewModel.DetailsViewModel))
				InvalidateDetailsViewVisibility ();
		}

		void InvalidateDetailsViewVisibility ()
		{
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				// Exactly one of the details view and its placeholder is visible at any time.
				tabletDetailsView.IsVisible = ViewModel.DetailsViewModel != null;
				tabletDetailsPlaceholder.IsVisible = ViewModel.DetailsViewModel == null;
			}
			else if (Device.Idiom == TargetIdiom.Phone)
			{
                // On phones only a non-null details view model starts navigation. Setting it back
                // to null does nothing here.
                var detailsViewModel = ViewModel.DetailsViewModel;
                if (detailsViewModel != null)
                    Mvx.IoCProvider.Resolve<IExtendedMvxNavigationService>().NavigateWithoutReloading(detailsViewModel);
            }
		}
	}
}
