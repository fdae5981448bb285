/*
 * Single-choice picker for projects. PostInitialize triggers the first load from the picker
 * service into _allData, and FilterText changes refilter that list into Data without blocking the
 * UI thread. PickCommand returns the chosen project's model as the result; CancelCommand calls
 * CloseAsync with no result. SetFavoriteCommand adds or removes a favorite and updates the row
 * only if the service reports success.
 */
namespace PelnoRio.Core.ViewModels.Pickers
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using Adapters;
	using MvvmCross.Commands;
	using Helpers;
	using Microsoft.Extensions.Logging;
	using Models;
	using Models.API.Projects;
	using MvvmCross;
	using MvvmCross.Navigation;
	using Services.Pickers;

	[Preserve(AllMembers = true)]
	public class ProjectPickerViewModel : ViewModelResultBase<ProjectModel>, IPickerViewModelBase
	{
		#region Fields

		private readonly IPickerService _pickerService;

		/// <summary>
		/// The full list from the latest successful load. Filtering always starts from this list,
		/// never from Data.
		/// </summary>
		private IList<ProjectItemViewModel> _allData;
		private IList<ProjectItemViewModel> _data;
		private string _filterText;
		private ICommand _refreshCommand;
		private ICommand _pickCommand;
		private ICommand _cancelCommand;
		private ICommand _setFavoriteCommand;

		#endregion

		#region Properties

		public string Title => Resources["ProjectPickerPageTitle"];

		public IVirtualKeyboardAdapter VirtualKeyboardAdapter { get; }

		public IList<ProjectItemViewModel> Data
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

				// Fires the filter without awaiting it; overlapping passes are resolved by the
				// stale check in PerformFilterAsync.
				PerformFilterAsync().DiscardTask();
			}
		}

		#endregion

		#region Commands

		public ICommand RefreshCommand => _refreshCommand
										  ?? (_refreshCommand = new ExtendedMvxAsyncCommand(() => ReloadAsync(true)));
		public ICommand PickCommand => _pickCommand
									   ?? (_pickCommand = new MvxCommand<ProjectItemViewModel>(Pick));
		public ICommand CancelCommand => _cancelCommand
										 ?? (_cancelCommand = new ExtendedMvxAsyncCommand(CloseAsync));
		public ICommand SetFavoriteCommand => _setFavoriteCommand
											  ?? (_setFavoriteCommand = new ExtendedMvxAsyncCommand<ProjectItemViewModel>(SetFavoriteAsync));

		#endregion

		#region Constructors

		public ProjectPickerViewModel(IPickerService pickerService,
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

		public override Task PostInitialize()
		{
			return ReloadAsync(false);
		}

		#endregion

		#region Service methods

		/// <summary>
		/// RefreshCommand passes true to force the service to refresh, while the first load passes
		/// false. On error, the existing list stays on screen and the message includes the
		/// response's error text.
		/// </summary>
		private async Task ReloadAsync(bool forceRefresh)
		{
			IsBusy = true;
			var response = await _pickerService.GetProjectsAsync(forceRefresh);
			IsBusy = false;

			if (response.IsOk)
			{
				_allData = response.Data;

				await PerformFilterAsync();
			}
			else
			{
				ShowError(string.Format(Resources["ProjectPickerPageErrorLoading"], response.Error));
			}
		}

		/// <summary>
		/// Reads _allData and FilterText once up front, so the thread-pool work uses a consistent
		/// pair. No list means no Data, and an empty filter shows the list unchanged.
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
				var result = await Task.Run(() => allData.Where(next => next.Apply(filter)).ToList());
				// Keeps the result only if the user has not typed since and no reload replaced the
				// list. For example, a reload that finishes mid-filter makes this pass's result be
				// dropped.
				if (filter == FilterText && ReferenceEquals(allData, _allData))
				{
					Data = result;
				}
			}
		}

		/// <summary>
		/// Removes an existing favorite or adds a new one, changing the row's flag only when the
		/// service call returns true.
		/// </summary>
		private async Task SetFavoriteAsync(ProjectItemViewModel item)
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
		/// Closes with the tapped project's model as the result; the returned task is not awaited.
		/// </summary>
		private void Pick(ProjectItemViewModel item)
		{
			CloseAsync(item.Model);
		}
		
		#endregion
	}
}
