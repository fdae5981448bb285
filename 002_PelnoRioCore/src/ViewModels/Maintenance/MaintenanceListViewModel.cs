/*
 * Loads the planned maintenance list and exposes a filter predicate and a selection. RefreshAsync
 * fetches the list, replaces Services, then reselects the item whose Guid is stored in settings;
 * on an error response it shows a localized error. Replacing Services or changing FilterText
 * rebuilds FilterFunction, a predicate over objects that delegates to each item's
 * IFilterable.Apply.
 */
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Services.Maintenance;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelnoRio.Core.ViewModels.Maintenance
{
	[MvvmCross.Preserve(AllMembers = true)]
	public class MaintenanceListViewModel : ViewModelBase
	{
		#region Fields

		private readonly IMaintenanceService _maintenanceService;
		private readonly ISettingsAdapter _settingsAdapter;
		private IList<MaintenanceItemViewModel> _services;
		private MaintenanceItemViewModel _selectedItem;
		private string _filterText;
		private ICommand _refreshCommand;
		private Func<object, bool> _filterFunction;

		#endregion


		#region Properties

		public IList<MaintenanceItemViewModel> Services
		{
			get => _services;
			set
			{
				// Only a new list reference rebuilds the filter; changes inside the same list are
				// not watched.
				if (SetProperty(ref _services, value))
					InvalidateFilterFunction();
			}
		}

		public MaintenanceItemViewModel SelectedItem
		{
			get => _selectedItem;
			set => SetProperty(ref _selectedItem, value);
		}

		public string FilterText
		{
			get => _filterText;
			set
			{
				if (SetProperty(ref _filterText, value))
					InvalidateFilterFunction();
			}
		}

		public ICommand RefreshCommand => _refreshCommand ??= new MvxAsyncCommand(RefreshAsync);

		public Func<object, bool> FilterFunction
		{
			get => _filterFunction;
			set => SetProperty(ref _filterFunction, value);
		}

		#endregion


		#region ctor

		public MaintenanceListViewModel(
			ILocaleAdapter localeAdapter,
			ISettingsAdapter settingsAdapter,
			IDeviceInfoAdapter deviceInfoAdapter,
			IExtendedUserDialogs dialogs,
			IMaintenanceService maintenanceService,
			IMvxNavigationService navigationService,
			ILoggerFactory loggerFactory)
			: base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
		{
			_maintenanceService = maintenanceService;
			_settingsAdapter = settingsAdapter;
		}

		#endregion


		#region Methods

		private async Task RefreshAsync()
		{
			IsBusy = true;

			var servicesResponse = await _maintenanceService.GetPlannedServicesAsync();

			// Services is set before OpenLastItem so the lookup searches the freshly loaded list.
			// A response that is neither OK nor an error changes nothing.
			if (servicesResponse.IsOk)
			{
				this.Services = servicesResponse.Data;
				this.OpenLastItem();
			}
			else if (servicesResponse.HasError)
				this.ShowError(string.Format(Resources["MaintenancePageErrorLoading"], servicesResponse.Error));

			IsBusy = false;
		}

		private void InvalidateFilterFunction()
		{
			// The text is copied into a local, so each predicate keeps the filter it was built
			// with. With non-empty text, every item passed in must be IFilterable or the cast
			// throws.
			var filter = FilterText;

			if (string.IsNullOrEmpty(filter))
				FilterFunction = arg => true;
			else
				FilterFunction = arg => ((IFilterable)arg).Apply(filter);
		}

		private void OpenLastItem()
		{
			var lastId = _settingsAdapter.LastOpenedMaintenanceItem;
			// Guid.Empty means nothing was stored, so the selection is left alone. A stored id
			// missing from the list sets SelectedItem to null.
			if (lastId != default)
				this.SelectedItem = this.Services?.FirstOrDefault(x => x.Model.Guid == lastId);
		}

		#endregion
	}
}
