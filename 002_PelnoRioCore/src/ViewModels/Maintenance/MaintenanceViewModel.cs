/*
 * Coordinates a master/detail maintenance screen. It creates the list view model in the
 * constructor, starts its refresh in Initialize, and loads a fresh details view model whenever the
 * list selection moves to a different maintenance. The selection is saved to settings as a Guid,
 * or as Guid.Empty when cleared. Report commands and flags are forwarded from the current details
 * instance. That instance's Model and CanOpenExistingReport changes feed back into the list
 * selection and this view model's own notifications.
 */
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.API.Maintenance;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelnoRio.Core.ViewModels.Maintenance
{
	[MvvmCross.Preserve(AllMembers = true)]
	public class MaintenanceViewModel : ViewModelBase
	{
		#region Fields

		private readonly IMvxViewModelLoader _viewModelLoader;
		private readonly ISettingsAdapter _settingsAdapter;
		private MaintenanceDetailsViewModel _detailsViewModel;

		#endregion


		#region Properties

		public MaintenanceListViewModel ListViewModel { get; }

		public MaintenanceDetailsViewModel DetailsViewModel
		{
			get => _detailsViewModel;
			set
			{
				// The old instance is captured before SetProperty replaces it, so its handler can
				// be detached. Otherwise replaced details view models would still call into this
				// one.
				var old = _detailsViewModel as INotifyPropertyChanged;
				if (SetProperty(ref _detailsViewModel, value))
				{
					// These four members all read through the current details instance, so they
					// must be re-announced whenever it changes.
					RaisePropertiesChanged(nameof(NewReportCommand),
						nameof(CanCreateReports),
						nameof(OpenReportCommand),
						nameof(CanOpenExistingReport));

					if (old != null)
						old.PropertyChanged -= Handle_DetailsPropertyChanged;

					if (_detailsViewModel != null)
						_detailsViewModel.PropertyChanged += Handle_DetailsPropertyChanged;
				}
			}
		}

		public ICommand NewReportCommand => DetailsViewModel?.NewReportCommand;

		public bool CanCreateReports => DetailsViewModel?.CanCreateReports ?? false;

		public ICommand OpenReportCommand => DetailsViewModel?.OpenReportCommand;

		public bool CanOpenExistingReport => DetailsViewModel?.CanOpenExistingReport ?? false;

		#endregion


		#region ctor

		public MaintenanceViewModel(ILocaleAdapter localeAdapter,
			IDeviceInfoAdapter deviceInfoAdapter,
			IExtendedUserDialogs dialogs,
			ISettingsAdapter settingsAdapter,
			IMvxNavigationService navigationService,
			IMvxViewModelLoader viewModelLoader,
			ILoggerFactory loggerFactory)
			: base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
		{
			_viewModelLoader = viewModelLoader;
			_settingsAdapter = settingsAdapter;

			ListViewModel = (MaintenanceListViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<MaintenanceListViewModel>(), null, null);
			ListViewModel.PropertyChanged += Handle_ListPropertyChanged;
		}

		#endregion


		#region Overrides

		public override Task Initialize()
		{
			// Starts the list refresh without awaiting it. The argument is unused because the
			// command wraps a parameterless method.
			ListViewModel.RefreshCommand.Execute(false);
			return base.Initialize();
		}

		#endregion


		#region Methods

		private void OpenDetails(MaintenanceItemViewModel item)
		{
			// Each call loads a new details instance with the item's model as its Prepare
			// parameter.
			DetailsViewModel = (MaintenanceDetailsViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<MaintenanceDetailsViewModel>(), item.Model, null, null);
		}

		private void Handle_ListPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ListViewModel.SelectedItem))
			{
				if (ListViewModel.SelectedItem != null)
				{
					// Reselecting the same maintenance keeps the current details instance and also
					// returns before the selection is saved.
					if (DetailsViewModel != null && DetailsViewModel.Model.IsMaintenanceEqual(ListViewModel.SelectedItem.Model))
						return;

					OpenDetails(ListViewModel.SelectedItem);
				}
				else
					this.DetailsViewModel = null;

				SaveLastOpenedItem(ListViewModel.SelectedItem);
			}
		}

		private void Handle_DetailsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// When the details model changes, the matching list item is selected. If nothing
			// matches, the selection becomes null, which in turn clears DetailsViewModel and
			// stores Guid.Empty through Handle_ListPropertyChanged.
			if (e.PropertyName == nameof(DetailsViewModel.Model))
			{
				if (DetailsViewModel.Model == null)
					return;

				if (ListViewModel.Services == null)
					return;

				var details = ListViewModel.Services.FirstOrDefault(next => next.Model.IsMaintenanceEqual(DetailsViewModel.Model));
				ListViewModel.SelectedItem = details;
			}
			else if (e.PropertyName == nameof(DetailsViewModel.CanOpenExistingReport))
				RaisePropertyChanged(nameof(CanOpenExistingReport));
		}

		private void SaveLastOpenedItem(MaintenanceItemViewModel item)
		{
			// Guid.Empty is the value OpenLastItem treats as "nothing stored".
			if (item == null)
				_settingsAdapter.LastOpenedMaintenanceItem = Guid.Empty;
			else
				_settingsAdapter.LastOpenedMaintenanceItem = item.Model.Guid;
		}

		#endregion
	}
}
