/*
 * Loads either functions or professions from the picker service, depending on the Mode given to
 * Prepare. The full list is kept in _allData, and Data holds the view filtered by FilterText.
 * PostInitialize starts the first load, so Prepare must have set the mode by then; RefreshCommand
 * reloads with forceRefresh set to true. Users tick any number of items, and SelectCommand closes
 * the picker with the models of all ticked items. SetFavoriteCommand toggles favorites through the
 * service. Filtering runs on the thread pool, and a result is dropped if the filter text or the
 * source list changed while it ran.
 */
namespace PelnoRio.Core.ViewModels.Pickers
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using Adapters;
	using MvvmCross.Commands;
	using Helpers;
	using Microsoft.Extensions.Logging;
	using Models;
	using Models.API;
	using Models.API.Professions;
	using MvvmCross;
	using MvvmCross.Navigation;
	using Services.Pickers;

	[Preserve(AllMembers = true)]
	public class FunctionPickerViewModel : ViewModelBase<FunctionPickerViewModel.Mode, IList<FunctionModel>>, IMultiPickerViewModelBase
	{
		#region Fields

		private readonly IPickerService _pickerService;

		/// <summary>
		/// Set once in Prepare. It picks both the page title and which service call ReloadAsync
		/// makes.
		/// </summary>
		private Mode _mode;
		/// <summary>
		/// The unfiltered list from the last successful load. Select reads this list rather than
		/// Data, so ticked items that the current filter hides are still returned.
		/// </summary>
		private IList<FunctionItemViewModel> _allData;
		private IList<FunctionItemViewModel> _data;
		private string _filterText;
		private ICommand _refreshCommand;
		private ICommand _selectCommand;
		private ICommand _cancelCommand;
		private ICommand _setFavoriteCommand;

		#endregion

		#region Properties

		public string Title
		{
			get
			{
				// Only Professions gets its own title; Default and any other value fall back to
				// the function title.
				switch (_mode)
				{
					case Mode.Professions:
						return Resources["ProfessionPickerPageTitle"];
					default:
						return Resources["FunctionPickerPageTitle"];
				}
			}
		}

		public IVirtualKeyboardAdapter VirtualKeyboardAdapter { get; }

		public IList<FunctionItemViewModel> Data
		{
			get => _data;
			set => SetProperty(ref _data, value);
		}

		public string FilterText
		{
			get => _filterText;
			set
			{
				SetProperty(ref _filterText, value);

				// Fire-and-forget: quick typing can start several filters, and only a pass whose
				// inputs are still current sets Data.
				PerformFilterAsync().DiscardTask();
			}
		}

		#endregion

		#region Commands

		public ICommand RefreshCommand => _refreshCommand
										  ?? (_refreshCommand = new ExtendedMvxAsyncCommand(() => ReloadAsync(true)));
		public ICommand SelectCommand =>
			_selectCommand ?? (_selectCommand = new MvxCommand(Select));
		public ICommand CancelCommand => _cancelCommand
										 ?? (_cancelCommand = new ExtendedMvxAsyncCommand(CloseAsync));
		public ICommand SetFavoriteCommand => _setFavoriteCommand
											  ?? (_setFavoriteCommand = new ExtendedMvxAsyncCommand<FunctionItemViewModel>(SetFavoriteAsync));

		#endregion

		#region Constructors

		public FunctionPickerViewModel(IPickerService pickerService,
									   ILocaleAdapter localeAdapter,
									   IDeviceInfoAdapter deviceInfoAdapter,
									   IExtendedUserDialogs dialogs,
									   IMvxNavigationService navigationService,
									   ILoggerFactory loggerFactory,
									   IVirtualKeyboardAdapter virtualKeyboardAdapter)
			: base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
		{
			_pickerService = pickerService;
			VirtualKeyboardAdapter = virtualKeyboardAdapter;
		}

		#endregion

		#region ViewModelBase

		public override void Prepare(Mode parameter)
		{
			_mode = parameter;
		}

		public override Task PostInitialize()
		{
			return ReloadAsync(false);
		}

		#endregion

		#region Service methods

		/// <summary>
		/// On a failed response, _allData and Data keep whatever was loaded before, and the error
		/// shows the service's error text. A Mode value outside the two defined members throws
		/// before any request is made.
		/// </summary>
		private async Task ReloadAsync(bool forceRefresh)
		{
			IsBusy = true;

			ApiClientResponse<IList<FunctionItemViewModel>, string> response;

			switch (_mode)
			{
				case Mode.Default:
					response = await _pickerService.GetFunctionsAsync(forceRefresh);
					break;
				case Mode.Professions:
					response = await _pickerService.GetProfessionsAsync(forceRefresh);
					break;
				default:
					throw new InvalidOperationException();
			}

			IsBusy = false;

			if (response.IsOk)
			{
				_allData = response.Data;

				// Re-runs the filter so the text already typed applies to the newly loaded list.
				await PerformFilterAsync();
			}
			else
			{
				ShowError(string.Format(Resources["ProfessionPickerPageErrorLoading"], response.Error));
			}
		}

		/// <summary>
		/// Captures the list and the filter before any await. A null list clears Data. An empty
		/// filter shows the loaded list instance itself, with no copy.
		/// </summary>
		private async Task PerformFilterAsync()
		{
			var allData = _allData;
			var filter = FilterText;

			if (allData == null)
			{
				Data = null;
			}
			else if (string.IsNullOrEmpty(filter))
			{
				Data = allData;
			}
			else
			{
				var filtered = await Task.Run(() => allData.Where(next => next.Apply(filter)).ToList());

				// Drops stale passes. Suppose "ab" is typed, then "abc": if the "ab" pass finishes
				// last, FilterText is by then "abc", so its result is discarded. A reload that
				// swapped in a new list is caught by the reference check, even if the new list has
				// equal contents.
				if (filter == FilterText && ReferenceEquals(allData, _allData))
					Data = filtered;
			}
		}

		/// <summary>
		/// The flag changes only when the service reports success, so a failed call leaves the star
		/// matching the stored state.
		/// </summary>
		private async Task SetFavoriteAsync(FunctionItemViewModel item)
		{
			if (item.IsFavorite)
			{
				if (await _pickerService.RemoveFavoriteAsync(item.Model))
				{
					item.IsFavorite = false;
				}

				return;
			}

			if (await _pickerService.SetFavoriteAsync(item.Model))
			{
				item.IsFavorite = true;
			}
		}

		/// <summary>
		/// Does nothing until a list has loaded. Otherwise it returns the ticked models in load
		/// order, which can be an empty list; the CloseAsync task is not awaited.
		/// </summary>
		private void Select()
		{
			var data = _allData;

			if (data == null)
				return;

			var selected = data.Where(next => next.IsSelected)
							   .Select(next => next.Model)
							   .ToList();

			CloseAsync(selected);
		}

		#endregion

		[Preserve(AllMembers = true)]
		public enum Mode
		{
			Default = 0,
			Professions = 1
		}
	}
}
