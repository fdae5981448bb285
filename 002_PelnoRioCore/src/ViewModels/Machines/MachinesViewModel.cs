/*
 * Hosts a master list of machines and a details pane, and keeps their selections in step. The list
 * child is created in the constructor and refreshed on Initialize. When its SelectedItem changes,
 * a new MachineDetailsViewModel is loaded unless the current one already shows that machine, and
 * the selected machine's Inr is saved to settings. In the other direction, a change to the
 * details' Model moves the list selection to the matching machine. The report commands and flags
 * are forwarded from whichever details view model is current.
 */
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.API.Machines;

namespace PelnoRio.Core.ViewModels.Machines
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class MachinesViewModel : ViewModelBase
    {
        private readonly IMvxViewModelLoader _viewModelLoader;
        private readonly ISettingsAdapter _settingsAdapter;

        #region Properties

        public MachinesListViewModel ListViewModel { get; }

        private MachineDetailsViewModel _detailsViewModel;
        public MachineDetailsViewModel DetailsViewModel
        {
            get => _detailsViewModel;
            set
            {
                var oldValue = _detailsViewModel;
                if (SetProperty(ref _detailsViewModel, value))
                {
                    // The forwarded members read from DetailsViewModel, so replacing it must
                    // re-raise them for the view to rebind to the new commands and flags.
                    RaisePropertiesChanged(new[]
                    {
                        nameof(NewReportCommand),
                        nameof(CanCreateReports),
                        nameof(OpenReportCommand),
                        nameof(CanOpenExistingReport)
                    });

                    // The handler moves from the old details to the new one, so a replaced pane no
                    // longer drives the list selection.
                    if (oldValue != null)
                    {
                        oldValue.PropertyChanged -= Handle_DetailsPropertyChanged;
                    }

                    if (_detailsViewModel != null)
                    {
                        _detailsViewModel.PropertyChanged += Handle_DetailsPropertyChanged;
                    }
                }
            }
        }

        public ICommand NewReportCommand => DetailsViewModel?.NewReportCommand;
        public bool CanCreateReports => DetailsViewModel?.CanCreateReports ?? false;
        public ICommand OpenReportCommand => DetailsViewModel?.OpenReportCommand;
        public bool CanOpenExistingReport => DetailsViewModel?.CanOpenExistingReport ?? false;
        #endregion

        #region Constructor

        public MachinesViewModel(
            ILocaleAdapter localeAdapter,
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

            // Subscribing in the constructor means selection changes made during the first refresh
            // are already handled.
            ListViewModel = (MachinesListViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<MachinesListViewModel>(), null);
            ListViewModel.PropertyChanged += Handle_ListPropertyChanged;
        }

        #endregion

        #region Lifecycle

        public override Task Initialize()
        {
            // ICommand.Execute does not return the task, so Initialize completes before the
            // machine list arrives.
            ListViewModel.RefreshCommand.Execute(false);
            return base.Initialize();
        }
        #endregion

        #region Task Details

        private void OpenDetails(MachineItemViewModel item)
        {
            DetailsViewModel = (MachineDetailsViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<MachineDetailsViewModel>(), item.Model, null);
        }
        #endregion

        private void Handle_ListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MachinesListViewModel.SelectedItem))
            {
                if (ListViewModel.SelectedItem != null)
                {
                    // If the same machine is already shown, the details are not reloaded. This
                    // happens when the selection was set from Handle_DetailsPropertyChanged. The
                    // early return also skips saving the last opened item.
                    if (DetailsViewModel != null && DetailsViewModel.Model.IsMachineEqual(ListViewModel.SelectedItem.Model))
                        return;

                    OpenDetails(ListViewModel.SelectedItem);
                }
                else
                    DetailsViewModel = null;

                // A null selection clears the stored item as well.
                SaveLastOpenedItem(ListViewModel.SelectedItem);
            }
        }

        private void Handle_DetailsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MachineDetailsViewModel.Model))
            {
                if (DetailsViewModel.Model == null)
                    return;

                if (ListViewModel.Machines == null)
                    return;

                // Setting SelectedItem raises Handle_ListPropertyChanged, which returns early
                // because the details already show this machine. If no list entry matches, the
                // selection becomes null, and that handler then clears DetailsViewModel.
                var newSelection = ListViewModel.Machines.FirstOrDefault(next => next.Model.IsMachineEqual(DetailsViewModel.Model));
                ListViewModel.SelectedItem = newSelection;
            }
            else if (e.PropertyName == nameof(MachineDetailsViewModel.CanOpenExistingReport))
                RaisePropertyChanged(nameof(CanOpenExistingReport));
        }

        private void SaveLastOpenedItem(MachineItemViewModel item)
        {
            // Only the machine's Inr is persisted. MachinesListViewModel reads it back to restore
            // the selection after a refresh.
            if (item == null)
                _settingsAdapter.LastOpenedMachineItem = null;
            else
                _settingsAdapter.LastOpenedMachineItem = item.Model.Inr;
        }
    }
}
