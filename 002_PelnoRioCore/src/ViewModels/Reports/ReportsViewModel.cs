/*
 * Runs a two-pane reports screen: a list view model is loaded once in the constructor, and a
 * detail form view model is created whenever the list selection changes. A change of list
 * selection opens or clears the form and stores the selected report's Guid in settings. Changes on
 * the form re-raise CanSubmit or reload the selected list row. The Submit and Delete commands are
 * created lazily and passed into each form, so the form and this screen share the same instances,
 * while two extension methods check a report before submitting and show an alert when a check
 * fails.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using System.ComponentModel;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;

using PelnoRio.Core.Services.Reports;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.Reports;

using static System.Diagnostics.Debug;

namespace PelnoRio.Core.ViewModels.Reports
{
    [Preserve(AllMembers = true)]
    public class ReportsViewModel : ViewModelBase
    {
        private readonly IReportsService _reportsService;
        private readonly IMvxViewModelLoader _viewModelLoader;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly IVirtualKeyboardAdapter _virtualKeyboardAdapter;

        public IVirtualKeyboardAdapter VirtualKeyboardAdapter => _virtualKeyboardAdapter;

        public ReportsListViewModel ListViewModel { get; }

        private ServiceEditFormViewModel _detailsViewModel;
        public ServiceEditFormViewModel DetailsViewModel
        {
            get => _detailsViewModel;
            set
            {
                // The old form is captured before SetProperty overwrites the field, so its handler
                // can be detached and only the current form's changes reach this screen.
                var old = _detailsViewModel;
                if (SetProperty(ref _detailsViewModel, value))
                {
                    // CanDelete and CanSubmit are read through the form, so they must be re-raised
                    // whenever the form is replaced, including when it is set to null.
                    RaisePropertiesChanged(nameof(CanDelete), nameof(CanSubmit));

                    if (old != null)
                        old.PropertyChanged -= Handle_DetailsPropertyChanged;

                    if (_detailsViewModel != null)
                        _detailsViewModel.PropertyChanged += Handle_DetailsPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Nothing changes if DeleteAsync returns false. On success, clearing the selection goes
        /// through Handle_ListPropertyChanged, which sets DetailsViewModel to null and saves
        /// Guid.Empty before the list is refreshed.
        /// </summary>
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new ExtendedMvxAsyncCommand(async () =>
        {
            if (DetailsViewModel == null)
                return;

            if (await DetailsViewModel.DeleteAsync())
            {
                ListViewModel.SelectedItem = null;

                /// Refresh
                ListViewModel.RefreshCommand.Execute(false);
            }
        }));
        public ICommand _deleteCommand;

        /// <summary>
        /// False while no form is open, which disables deleting when nothing is selected.
        /// </summary>
        public bool CanDelete => DetailsViewModel?.CanDelete ?? false;

        public ICommand SubmitCommand => _submitCommand ?? (_submitCommand = new ExtendedMvxAsyncCommand(async () =>
        {
            if (DetailsViewModel == null)
                return;

            await DetailsViewModel.SubmitAsync();
        }));
        public ICommand _submitCommand;

        public bool CanSubmit => DetailsViewModel?.CanSubmit ?? false;

        public ICommand NewReportCommand => _newReportCommand ?? (_newReportCommand = new ExtendedMvxAsyncCommand(CreateReportAsync));
        private ICommand _newReportCommand;

        /// <summary>
        /// Read once from settings in the constructor and not recalculated afterwards.
        /// </summary>
        public bool CanCreateReports { get; }

        public ReportsViewModel(
            IReportsService reportsService,
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            ISettingsAdapter settingsAdapter,
            IVirtualKeyboardAdapter virtualKeyboardAdapter,
            IMvxNavigationService navigationService,
            IMvxViewModelLoader viewModelLoader,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _reportsService = reportsService;
            _viewModelLoader = viewModelLoader;
            _settingsAdapter = settingsAdapter;
            _virtualKeyboardAdapter = virtualKeyboardAdapter;

            CanCreateReports = settingsAdapter.HasWerkstattApp;

            // The list is loaded without saved state, and its PropertyChanged subscription drives
            // all opening and closing of the detail form.
            ListViewModel = (ReportsListViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<ReportsListViewModel>(), null);
            ListViewModel.PropertyChanged += Handle_ListPropertyChanged;
        }

        /* Инициализировать */
        public override Task Initialize()
        {
            // The refresh is started before base initialization, with false as its argument.
            ListViewModel.RefreshCommand.Execute(false);
            return base.Initialize();
        }

        private void OpenDetails(ReportItemViewModel item)
        {
            // A new form is loaded for each opened item with the item's model and the shared
            // commands. Assigning it through the property moves the PropertyChanged subscription
            // to the new form.
            DetailsViewModel = (ServiceEditFormViewModel)_viewModelLoader.LoadViewModel(
                new MvxViewModelRequest<ServiceEditFormViewModel>(),
                new ServiceEditFormViewModel.InData(item.Model, SubmitCommand, DeleteCommand), null);
        }

        private void Handle_ListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ListViewModel.SelectedItem):
                    if (ListViewModel.SelectedItem != null)
                    {
                        // When the newly selected report equals the one already shown, the
                        // existing form is kept. The break leaves the switch, so
                        // SaveLastOpenedItem is not called in this case.
                        if (DetailsViewModel != null && DetailsViewModel.ReportModel.IsReportEqual(ListViewModel.SelectedItem.Model))
                            break;

                        OpenDetails(ListViewModel.SelectedItem);
                    }
                    else
                    {
                        DetailsViewModel = null;
                    }

                    /* Запомнить что был открыти Items */
                    SaveLastOpenedItem(ListViewModel.SelectedItem);
                    break;
            }
        }

        private void Handle_DetailsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(DetailsViewModel.CanSubmit):
                    RaisePropertiesChanged(nameof(CanSubmit));
                    break;

                // These cases cover the form values that the list row also displays.
                case nameof(DetailsViewModel.StatusValue):
                case nameof(DetailsViewModel.Activity):
                case nameof(DetailsViewModel.Date):
                case nameof(DetailsViewModel.Equipment):
                case nameof(DetailsViewModel.IsReadOnly):

                    // Only the selected row is reloaded, from the form's ReportModel; with no
                    // selection the change is not mirrored into the list.
                    ReportItemViewModel item = ListViewModel.SelectedItem;
                    if (item != null)
                    {
                        /* Перезагрузить данные */
                        item.Reload(DetailsViewModel.ReportModel);
                    }
                    break;
            }
        }

        /// <summary>
        /// The service creates the model, which is wrapped in a row view model and inserted into
        /// the list. Selecting it then triggers Handle_ListPropertyChanged, which opens its form
        /// and saves its Guid.
        /// </summary>
        private async Task CreateReportAsync()
        {
            /* Создать отчет */
            ReportModel model = await _reportsService.CreateNewAsync();

            /* Создать объект для отобрадения отчета в системе */
            var viewModel = (ReportItemViewModel)_viewModelLoader.LoadViewModel<ReportModel>(
                new MvxViewModelRequest<ReportItemViewModel>(), model, null);

            /* Добавить в список */
            ListViewModel.InsertNewItem(viewModel);

            /* Открыть этот объект */
            ListViewModel.SelectedItem = viewModel;
        }

        private void SaveLastOpenedItem(ReportItemViewModel item)
        {
            if (item == null)
            {
                // Guid.Empty marks that no report was open.
                _settingsAdapter.LastOpenedReportItem = Guid.Empty;
            }
            else
            {
                _settingsAdapter.LastOpenedReportItem = item.Model.Guid;
            }
        }
    }

    [Preserve(AllMembers = true)]
    public static class ReportsViewModelExtensions
    {
        /// <summary>
        /// A null model fails without any dialog. A model whose ConstructionSite is 0 shows an
        /// alert built from its date as dd.MM.yyyy, its machine inventory number and its machine
        /// text, then returns false.
        /// </summary>
        public static async Task<bool> ValidateReportAsync(this ViewModelBase self, ReportModel model)
        {
            if (model == null)
                return false;

            if (model.ConstructionSite == 0)
            {
                await self.Dialogs.AlertAsync(
                    string.Format(self.Resources["ReportsPageDialogSubmittingNoConstructionMessage"],
                        model.Date.ToString("dd.MM.yyyy"), model.MachineInvNo, model.MachineText),
                    self.Resources["ReportsPageDialogSubmittingNoConstructionTitle"],
                    self.Resources["ReportsPageDialogSubmittingNoConstructionButton"]);
                return false;
            }

            return true;
        }

        public static async Task<bool> ValidateOverlappingReportsAsync(this ViewModelBase self, ReportModel model, IReportsService reportsService)
        {
            // A non-null result from the service means an overlap was found and submitting should
            // stop.
            var overlappingData = await reportsService.CheckOverlappingEmployeeDataAsync(model);
            if (overlappingData != null)
            {
                // The message adds the wage type, its title and the From and To times with an
                // escaped colon. A missing time becomes a null argument, which string.Format
                // writes as empty text.
                await self.Dialogs.AlertAsync(
                    string.Format(self.Resources["ReportsPageDialogSubmittingOverlappingMessage"],
                        model.Date.ToString("dd.MM.yyyy"), model.MachineInvNo, model.MachineText,
                        overlappingData.WageType, overlappingData.WageTypeTitle,
                        overlappingData.From?.ToString(@"hh\:mm"), overlappingData.To?.ToString(@"hh\:mm")),
                    self.Resources["ReportsPageDialogSubmittingOverlappingTitle"],
                    self.Resources["ReportsPageDialogSubmittingOverlappingButton"]);
                return false;
            }

            return true;
        }
    }
}
