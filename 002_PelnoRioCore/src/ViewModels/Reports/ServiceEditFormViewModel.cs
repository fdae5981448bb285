/*
 * Runs the edit form for a single service report, started from a machine, a planned maintenance or
 * an existing report. Prepare copies the chosen source into bindable properties. Initialize then
 * either creates and saves an empty report or loads the existing report's employee and material
 * rows, prefills favorites, checks for a checklist and loads machine documents. Header setters and
 * picker commands write each change to both the bound property and ReportModel, then persist it
 * through the reports service. Employee and material rows share this view model's save commands,
 * so a row edit comes back here to recalculate summaries and possibly move a planned maintenance
 * report to InWork. Submitting validates, confirms and sends the report, then locks the form and
 * closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Employees;
using PelnoRio.Core.Models.API.Machines;
using PelnoRio.Core.Models.API.Maintenance;
using PelnoRio.Core.Models.API.Professions;
using PelnoRio.Core.Models.API.Projects;
using PelnoRio.Core.Models.API.Reports;
using PelnoRio.Core.Models.API.TimeReporting;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.Services.API;
using PelnoRio.Core.Services.Documents;
using PelnoRio.Core.Services.Geolocation;
using PelnoRio.Core.Services.Pickers;
using PelnoRio.Core.Services.Reports;
using PelnoRio.Core.ViewModels.Documents;
using PelnoRio.Core.ViewModels.Pickers;
using Xamarin.Essentials.Interfaces;

namespace PelnoRio.Core.ViewModels.Reports
{
    /// <summary>
    /// The InData generic argument is the navigation parameter that Prepare receives. It decides
    /// which kind of source the form starts from.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class ServiceEditFormViewModel : ViewModelBase<ServiceEditFormViewModel.InData>
    {
        private readonly IReportsService _reportsService;

        private readonly IPickerService _pickerService;

        private readonly IReportSubmittingService _reportSubmittingService;

        private readonly IDocumentsService _documentsService;

        private readonly ISeldenorDomainService _domainService;

        private readonly IGeolocationService _geolocationService;

        private readonly IMvxViewModelLoader _viewModelLoader;

        private readonly IVirtualKeyboardAdapter _virtualKeyboardAdapter;

        private readonly IPermissions _permissions;

        private readonly IDeviceInfoAdapter _deviceInfoAdapter;

        /// <summary>
        /// The persisted report. It stays null until Prepare takes an existing report or
        /// InitializeEmptyReportAsync creates one. Most commands return early while it is null.
        /// </summary>
        private ReportModel _reportModel;

        private string _title;

        /// <summary>
        /// Non-default only when the report belongs to a planned maintenance. That switches on the
        /// Planned-to-InWork step in InvalidateStatus and the status choice during submit.
        /// </summary>
        private Guid _maintenanceGuid;

        /// <summary>
        /// Backing for IsReadOnly. It comes from the report's IsTransmitted flag and becomes true
        /// after a successful submit.
        /// </summary>
        private bool _isReadOnly;

        /// <summary>
        /// Set to true by each of the three model-specific Prepare overloads.
        /// </summary>
        private bool _canDelete;

        private ICommand _deleteCommand;

        private ICommand _submitCommand;

        private DateTime _date;

        private ICommand _selectDateCommand;

        private string _activity;

        private long _activityId;

        private bool _hasChecklist;

        private ICommand _openWorkingHoursReportCommand;

        private ICommand _selectActivityCommand;

        private ICommand _openChecklistCommand;

        private string _inr;

        private string _machineText;

        private string _equipment;

        private ICommand _selectEquipmentCommand;

        private string _constructionSite;

        private ICommand _selectConstructionSiteCommand;

        private string _place;

        private ICommand _locatePlaceCommand;

        private string _text;

        /// <summary>
        /// Report status shown on the form. Every place that changes it also writes the same value
        /// into ReportModel.Status.
        /// </summary>
        private ReportStatus _statusValue;

        /// <summary>
        /// Raw counter text as typed. It is kept apart from ReportModel.ValueH so that unparseable
        /// input stays visible while the model keeps the last number that parsed.
        /// </summary>
        private string _conterReadingHStr;

        /// <summary>
        /// True while the current hour text cannot be parsed. It is left unchanged when the text is
        /// cleared.
        /// </summary>
        private bool _hasConterReadingHParsingError;

        /// <summary>
        /// Raw kilometre counter text, handled the same way as the hour counter text.
        /// </summary>
        private string _conterReadingKmStr;

        private bool _hasConterReadingKmParsingError;

        private ICommand _addEmployeeCommand;

        private ICommand _addEmployeeReportDataToEmployeeCommand;

        private ICommand _saveReportItemDataCommand;

        private ICommand _deleteEmployeeCommand;

        private ICommand _deleteReportItemDataCommand;

        private ICommand _openTimeReportingViewCommand;

        private ICommand _invalidateLastOpenedEmployeeDetailCommand;

        /// <summary>
        /// RowId of the profession item last opened in time reporting, or 0 when none is pending.
        /// ViewAppearing reloads that row and resets this to 0.
        /// </summary>
        private long _lastOpenedEmployeeDetailId;

        private ICommand _addMaterialCommand;

        private ICommand _deleteMaterialCommand;

        private ICommand _saveMaterialDataCommand;

        /// <summary>
        /// Browser for the machine's documents. It is null when no machine is set or no report
        /// exists.
        /// </summary>
        private DocumentsBrowserViewModel _documentsBrowserViewModel;

        /// <summary>
        /// Gives the view access to the keyboard adapter.
        /// </summary>
        public IVirtualKeyboardAdapter VirtualKeyboardAdapter => _virtualKeyboardAdapter;

        public ReportModel ReportModel
        {
            get
            {
                return _reportModel;
            }

            set
            {
                SetProperty(ref _reportModel, value);
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                SetProperty(ref _title, value);
            }
        }

        public Guid MaintenanceGuid
        {
            get
            {
                return _maintenanceGuid;
            }

            private set
            {
                SetProperty(ref _maintenanceGuid, value);
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }

            // CanSelectEquipment and CanSubmit have no backing fields and are computed from
            // IsReadOnly. Without these notifications the view would keep showing the old enabled
            // state.
            private set
            {
                if (SetProperty(ref _isReadOnly, value))
                {
                    RaisePropertyChanged(nameof(CanSelectEquipment));
                    RaisePropertyChanged(nameof(CanSubmit));
                }
            }
        }

        /// <summary>
        /// Both collections are created here once and never replaced, so bindings to Employees and
        /// Materials stay valid. Later code only adds and removes rows.
        /// </summary>
        public ServiceEditFormViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IReportsService reportsService,
            IPickerService pickerService,
            IReportSubmittingService reportSubmittingService,
            IDocumentsService documentsService,
            ISeldenorDomainService domainService,
            IGeolocationService geolocationService,
            IMvxNavigationService navigationService,
            IMvxViewModelLoader viewModelLoader,
            Microsoft.Extensions.Logging.ILoggerFactory loggerFactory,
            IVirtualKeyboardAdapter virtualKeyboardAdapter,
            IPermissions permissions)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _reportsService = reportsService;
            _pickerService = pickerService;
            _reportSubmittingService = reportSubmittingService;
            _documentsService = documentsService;
            _domainService = domainService;
            _geolocationService = geolocationService;
            _viewModelLoader = viewModelLoader;
            _virtualKeyboardAdapter = virtualKeyboardAdapter;
            _permissions = permissions;
            _deviceInfoAdapter = deviceInfoAdapter;

            Employees = new System.Collections.ObjectModel.ObservableCollection<EmployeeReportItemViewModel>();
            Materials = new System.Collections.ObjectModel.ObservableCollection<MaterialReportItemViewModel>();
        }

        /// <summary>
        /// Runs before Initialize with the navigation parameter; a null parameter throws.
        /// </summary>
        public override void Prepare(InData parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            // The same title is also passed to the documents service when machine documents are
            // loaded.
            Title = Resources["ServiceEditFormPageTitle"];

            // Commands supplied in InData replace the lazily built ones. If they are null, the
            // backing field stays null and the getters later fall back to commands bound to this
            // view model's SubmitAsync and DeleteAsync.
            SubmitCommand = parameter.SumitCommand;
            DeleteCommand = parameter.DeleteCommand;

            // Only the first non-null model is used, checked in the order machine, maintenance,
            // report. If none is set, all fields keep their defaults and Initialize creates an
            // empty report from them.
            if (parameter.MachineModel != null)
            {
                Prepare(parameter.MachineModel);
            }
            else if (parameter.MaintenanceModel != null)
            {
                Prepare(parameter.MaintenanceModel);
            }
            else if (parameter.ReportModel != null)
            {
                Prepare(parameter.ReportModel);
            }
        }

        /// <summary>
        /// The order matters. The report must exist before prefill, which needs ReportModel.Guid
        /// and rows to be absent. The checklist check needs the ActivityId set in Prepare.
        /// Documents need both InvNo and ReportModel.
        /// </summary>
        public override async Task Initialize()
        {
            if (ReportModel == null)
            {
                await InitializeEmptyReportAsync();
            }
            else
            {
                await InitializeExistingReportAsync();
            }

            await PrefillFavoriteDataAsync();
            await InvalidateActivityAsync();

            await LoadReportDocumentsAsync();

            await base.Initialize();
        }

        /// <summary>
        /// When the user returns from the time reporting view, this refreshes the detail row edited
        /// there. The command does nothing when no row was opened.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();

            InvalidateLastOpenedEmployeeDetailCommand.Execute(null);
        }

        #region Prepare

        /// <summary>
        /// Starts a new report for a machine: today's date, a fixed activity text, status Done, and
        /// an "Inr Text" equipment label. ActivityId stays 0, so HasChecklist ends up false.
        /// Because InvNo is set, CanSelectEquipment is false and the machine cannot be changed.
        /// </summary>
        private void Prepare(MachineModel machineModel)
        {
            CanDelete = true;

            Date = DateTime.Today;
            Activity = "Diverses";
            InvNo = machineModel.Inr;
            MachineText = machineModel.Text;
            Equipment = machineModel.Inr + " " + machineModel.Text;
            StatusValue = ReportStatus.Done;
        }

        /// <summary>
        /// Starts a new report from a planned maintenance with status Planned. It stores the
        /// maintenance Guid, which is later passed to CreateEmptyAsync and enables
        /// InvalidateStatus.
        /// </summary>
        private void Prepare(PlannedMaintenanceModel maintenanceModel)
        {
            CanDelete = true;

            Date = DateTime.Today;
            Activity = maintenanceModel.Work;
            InvNo = maintenanceModel.InvNo;
            MachineText = maintenanceModel.Bez;
            Equipment = maintenanceModel.InvNo + " " + maintenanceModel.Bez;
            StatusValue = ReportStatus.Planned;
            MaintenanceGuid = maintenanceModel.Guid;
        }

        /// <summary>
        /// Loads an existing report into the form.
        /// </summary>
        private void Prepare(ReportModel reportModel)
        {
            CanDelete = true;

            // ReportModel is assigned first because the counter, Place and Text setters below
            // write into it and save it. The machine and maintenance overloads never touch those
            // setters, since ReportModel is still null at that point.
            ReportModel = reportModel;

            Date = reportModel.Date;
            Activity = reportModel.Activity;
            ActivityId = reportModel.ActivityId;
            InvNo = reportModel.MachineInvNo;
            MachineText = reportModel.MachineText;
            // A report without a machine keeps Equipment null. CanSubmit then stays false until
            // equipment is picked.
            if (reportModel.MachineInvNo != null)
            {
                Equipment = reportModel.MachineInvNo + " " + reportModel.MachineText;
            }

            // These go through the string setters. Any non-empty formatted value is parsed back
            // into ValueH or ValueKm and triggers a save.
            ConterReadingHStr = reportModel.ValueH.ToShorterHumanizedString();
            ConterReadingKmStr = reportModel.ValueKm.ToShorterHumanizedString();
            StatusValue = reportModel.Status;
            Place = reportModel.Place;
            Text = reportModel.Text;
            if (reportModel.ConstructionSite != default)
            {
                ConstructionSite = $"{reportModel.ConstructionSite} {reportModel.ConstructionSiteDescription}";
            }

            MaintenanceGuid = reportModel.MaintenanceGuid;

            // A transmitted report opens read-only. That disables equipment selection and submit.
            IsReadOnly = reportModel.IsTransmitted;
        }
        #endregion

        #region Initialize

        /// <summary>
        /// Creates a report through the service. MaintenanceGuid is the default value unless
        /// Prepare took a planned maintenance. The values Prepare set are copied in, then saved, so
        /// the report exists in storage before any rows are attached to its Guid. If the service
        /// returns null, ReportModel stays null and most commands become no-ops.
        /// </summary>
        private async Task InitializeEmptyReportAsync()
        {
            if (ReportModel != null)
            {
                return;
            }

            var report = await _reportsService.CreateEmptyAsync(MaintenanceGuid);
            if (report != null)
            {
                ReportModel = report;

                ReportModel.Date = Date;
                ReportModel.Activity = Activity;
                ReportModel.MachineInvNo = InvNo;
                ReportModel.MachineText = MachineText;
                ReportModel.Status = StatusValue;
                // Shows a construction site only if the newly created report already carries one.
                if (ReportModel.ConstructionSite != default)
                {
                    ConstructionSite = $"{ReportModel.ConstructionSite} {ReportModel.ConstructionSiteDescription}";
                }

                await SaveAsync();
            }
        }

        /// <summary>
        /// Loads the stored rows of an existing report.
        /// </summary>
        private async Task InitializeExistingReportAsync()
        {
            if (ReportModel == null)
            {
                return;
            }

            var employees = await _reportsService.LoadEmployeesDataAsync(ReportModel.Guid);
            foreach (var employee in employees)
            {
                foreach (var item in employee.ReportItems)
                {
                    // Wires each loaded row to the shared save commands, so edits inside a row are
                    // persisted through SaveReportItemsDataAsync or SaveMaterialDataAsync.
                    item.SaveCommand = SaveReportItemDataCommand;
                }
                Employees.Add(employee);
            }

            var materials = await _reportsService.LoadMaterialsAsync(ReportModel.Guid);
            foreach (var material in materials)
            {
                material.SaveCommand = SaveMaterialDataCommand;
                Materials.Add(material);
            }
        }

        /// <summary>
        /// Documents belong to the machine, so this runs from Initialize and again after equipment
        /// changes. Without a machine the browser is cleared. If the response has neither data nor
        /// error, the previous browser stays.
        /// </summary>
        private async Task LoadReportDocumentsAsync()
        {
            if (InvNo == null || ReportModel == null)
            {
                DocumentsBrowserViewModel = null;
                return;
            }

            // This dereferences ReportModel, which is known to be set here.
            var response = await _documentsService.LoadMachineReportDocumentsAsync(InvNo, ReportModel.Guid, _viewModelLoader, Title);
            if (response.HasData)
            {
                DocumentsBrowserViewModel = response.Data;
            }
            else if (response.HasError)
            {
                // A load failure only shows a toast; the previous browser is kept.
                Dialogs.ErrorToast(
                    string.Format(Resources["ServiceEditFormPageErrorLoadDocuments"], response.Error));
            }
        }

        /// <summary>
        /// Runs only while the report has no employee and no material rows. That covers both new
        /// reports and empty existing ones.
        /// </summary>
        private async Task PrefillFavoriteDataAsync()
        {
            if (ReportModel == null || Employees.Any() || Materials.Any())
            {
                return;
            }

            // With no favorite employees, it returns before loading functions or wage types.
            var favoriteEmployees = await GetFavoriteEmployeesAsync();
            if (!favoriteEmployees.Any())
            {
                return;
            }

            var favoriteFunctions = await GetFavoriteFunctionsAsync();

            var favoriteWageTypes = await GetFavoriteWageTypesAsync();

            // Each favorite employee gets one profession item per favorite function and one
            // wage-type item per favorite wage type. For example, 2 employees, 3 functions and 1
            // wage type give 2 rows of 4 items each, which is 8 item creations.
            foreach (var employee in favoriteEmployees)
            {
                var reportEmployee = await _reportsService.CreateNewEmployeeDataAsync(ReportModel.Guid, employee.Model);

                foreach (var function in favoriteFunctions)
                {
                    var reportProfession = await _reportsService.CreateNewProfessionDataAsync(ReportModel.Guid, employee.Model, function.Model);
                    reportProfession.SaveCommand = SaveReportItemDataCommand;
                    reportEmployee.ReportItems.Add(reportProfession);
                }

                foreach (var wagetype in favoriteWageTypes)
                {
                    var reportWageType = await _reportsService.CreateNewWageTypeDataAsync(ReportModel.Guid, employee.Model, wagetype.Model);
                    reportWageType.SaveCommand = SaveReportItemDataCommand;
                    reportEmployee.ReportItems.Add(reportWageType);
                }

                Employees.Add(reportEmployee);
            }
        }
        #endregion

        #region Report

        /// <summary>
        /// The single path for persisting report header fields. Property setters call it without
        /// awaiting, so their save continues after the setter returns.
        /// </summary>
        private Task SaveAsync()
        {
            return _reportsService.UpdateAsync(ReportModel);
        }
        #endregion

        #region Delete

        public bool CanDelete
        {
            get
            {
                return _canDelete;
            }

            set
            {
                SetProperty(ref _canDelete, value);
            }
        }
        #endregion

        #region Submit

        /// <summary>
        /// Submitting needs an editable form and chosen equipment. Both IsReadOnly and Equipment
        /// raise a change notification for this value.
        /// </summary>
        public bool CanSubmit => !IsReadOnly && !string.IsNullOrEmpty(Equipment);
        #endregion

        #region Commands

        /// <summary>
        /// Built lazily from DeleteAsync unless Prepare assigned a command from InData.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new ExtendedMvxAsyncCommand(DeleteAsync));
            }
            private set
            {
                SetProperty(ref _deleteCommand, value);
            }
        }

        /// <summary>
        /// Built lazily from SubmitAsync unless Prepare assigned a command from InData.
        /// </summary>
        public ICommand SubmitCommand
        {
            get
            {
                return _submitCommand ?? (_submitCommand = new ExtendedMvxAsyncCommand(SubmitAsync));
            }
            private set
            {
                SetProperty(ref _submitCommand, value);
            }
        }
        #endregion

        #region Command methods

        /// <summary>
        /// Returns whether the user confirmed the deletion, and false when there is no report.
        /// Deletion and closing happen only after confirmation.
        /// </summary>
        internal async Task<bool> DeleteAsync()
        {
            if (ReportModel == null)
            {
                return false;
            }

            var confirmed = await Dialogs.ConfirmAsync(
                Resources["ServiceEditFormPageDialogDeleteMessage"],
                Resources["ServiceEditFormPageDialogDeleteTitle"],
                Resources["ServiceEditFormPageDialogButtonDelete"],
                Resources["ServiceEditFormPageDialogButtonCancel"]);
            if (confirmed)
            {
                await _reportsService.DeleteAsync(ReportModel);
                await CloseAsync();
            }

            return confirmed;
        }

        /// <summary>
        /// Each check can stop the submit: report validation, the overlap check against other
        /// reports, and the user's confirmation.
        /// </summary>
        internal async Task SubmitAsync()
        {
            var valid = await this.ValidateReportAsync(ReportModel);
            if (!valid)
            {
                return;
            }

            var overlapsValid = await this.ValidateOverlappingReportsAsync(ReportModel, _reportsService);
            if (!overlapsValid)
            {
                return;
            }

            var confirmed = await Dialogs.ConfirmAsync(
                Resources["ServiceEditFormPageDialogSubmittingMessage"],
                Resources["ServiceEditFormPageDialogSubmittingTitle"],
                Resources["ServiceEditFormPageDialogSubmittingButtonSubmit"],
                Resources["ServiceEditFormPageDialogSubmittingButtonCancel"]);

            if (!confirmed)
            {
                return;
            }

            // Only maintenance reports ask for a final status. Cancelling that prompt keeps the
            // current status, and the submit still goes ahead.
            if (MaintenanceGuid != default)
            {
                await ChooseReportStatusAsync();
            }

            string error = null;
            // The loading dialog is disposed before the form closes or the error shows, so it
            // never stays over them.
            using (Dialogs.Loading(Resources["ServiceEditFormPageDialogSubmittingLoading"]))
            {
                error = await SubmitReportAsync();
            }

            // A null error means success. The form then becomes read-only even if the service
            // reported no data.
            if (error == null)
            {
                IsReadOnly = true;
                await CloseAsync();
            }
            else
            {
                ShowError(string.Format(Resources["ServiceEditFormPageDialogSubmittingError"], error));
            }
        }

        #endregion

        #region Date

        public DateTime Date
        {
            get
            {
                return _date;
            }

            set
            {
                SetProperty(ref _date, value);
            }
        }

        public ICommand SelectDateCommand => _selectDateCommand ??
                                             (_selectDateCommand = new MvxAsyncCommand(SelectDateAsync));

        /// <summary>
        /// Opens a date prompt preselected with the current date. Only OK updates both Date and the
        /// model and saves; cancel changes nothing.
        /// </summary>
        private async Task SelectDateAsync()
        {
            if (ReportModel == null)
            {
                return;
            }

            var confirmed = await Dialogs.DatePromptAsync(
                new DatePromptConfig
                {
                    Title = Resources["ServiceEditFormPageDialogSelectDate"],
                    SelectedDate = Date,
                    iOSPickerStyle = iOSPickerStyle.Compact,
                });
            if (confirmed.Ok)
            {
                Date = confirmed.SelectedDate;
                ReportModel.Date = confirmed.SelectedDate;
                await SaveAsync();
            }
        }

        #endregion

        #region Activity

        public string Activity
        {
            get
            {
                return _activity;
            }

            private set
            {
                SetProperty(ref _activity, value);
            }
        }

        public long ActivityId
        {
            get
            {
                return _activityId;
            }

            private set
            {
                SetProperty(ref _activityId, value);
            }
        }

        public bool HasChecklist
        {
            get
            {
                return _hasChecklist;
            }

            set
            {
                SetProperty(ref _hasChecklist, value);
            }
        }

        public ICommand OpenWorkingHoursReportCommand => _openWorkingHoursReportCommand ??
                                                         (_openWorkingHoursReportCommand = new MvxAsyncCommand(OpenWorkingHoursReport));

        public ICommand SelectActivityCommand => _selectActivityCommand ??
                                                 (_selectActivityCommand = new MvxAsyncCommand(SelectActivityAsync));

        public ICommand OpenChecklistCommand => _openChecklistCommand ??
                                               (_openChecklistCommand = new MvxAsyncCommand(OpenChecklistAsync));

        /// <summary>
        /// A null picker result means the user cancelled. The chained assignments keep the bound
        /// property and the model equal.
        /// </summary>
        private async Task SelectActivityAsync()
        {
            if (ReportModel == null)
            {
                return;
            }

            var result = await this.NavigateResultAsync<ReportActivityPickerViewModel, ReportActivityModel>();
            if (result != null)
            {
                ReportModel.Activity = Activity = result.Activity;
                ReportModel.ActivityId = ActivityId = result.Id;

                await SaveAsync();
                // The new activity may have different checklist support, so HasChecklist is
                // recomputed after the save.
                await InvalidateActivityAsync();
            }
        }

        /// <summary>
        /// HasChecklist is true only when the activity list loads and the entry matching ActivityId
        /// has WithChecklists set. An id of 0, a failed load or an unknown id all give false. Each
        /// call reloads the list from the picker service.
        /// </summary>
        private async Task InvalidateActivityAsync()
        {
            if (ActivityId == 0)
            {
                HasChecklist = false;
                return;
            }

            var activitiesDataResponse = await _pickerService.GetReportActivitiesAsync();
            HasChecklist = activitiesDataResponse.IsOk &&
                           activitiesDataResponse.Data.FirstOrDefault(next => next.Model.Id == ActivityId)?.Model?.WithChecklists == true;
        }

        /// <summary>
        /// Opens the working-hours report for this report's date.
        /// </summary>
        private Task OpenWorkingHoursReport()
        {
            return NavigateAsync<WorkingHoursReportViewModel, DateTime>(Date);
        }

        /// <summary>
        /// The checklist view receives this ReportModel instance itself.
        /// </summary>
        private Task OpenChecklistAsync()
        {
            return NavigateAsync<ActivityChecklistViewModel, ReportModel>(ReportModel);
        }
        #endregion

        #region Equipment

        /// <summary>
        /// Equipment can be picked only while InvNo is null. Setting it therefore re-raises
        /// CanSelectEquipment, which makes the machine fixed once it has been chosen.
        /// </summary>
        public string InvNo
        {
            get
            {
                return _inr;
            }

            private set
            {
                if (SetProperty(ref _inr, value))
                {
                    RaisePropertyChanged(nameof(CanSelectEquipment));
                }
            }
        }

        public string MachineText
        {
            get
            {
                return _machineText;
            }

            set
            {
                SetProperty(ref _machineText, value);
            }
        }

        public string Equipment
        {
            get
            {
                return _equipment;
            }

            private set
            {
                // Equipment decides CanSubmit, so a change re-raises it.
                if (SetProperty(ref _equipment, value))
                {
                    RaisePropertyChanged(nameof(CanSubmit));
                }
            }
        }

        public bool CanSelectEquipment => InvNo == null && !IsReadOnly;

        public ICommand SelectEquipmentCommand
        {
            get
            {
                return _selectEquipmentCommand ?? (_selectEquipmentCommand = new ExtendedMvxAsyncCommand(SelectEquipmentAsync));
            }

            private set
            {
                SetProperty(ref _selectEquipmentCommand, value);
            }
        }

        /// <summary>
        /// Writes the picked machine into both the properties and the model. It then saves and
        /// reloads the documents that belong to the new machine.
        /// </summary>
        private async Task SelectEquipmentAsync()
        {
            if (ReportModel == null)
            {
                return;
            }

            var result = await this.NavigateResultAsync<MachinePickerViewModel, MachineModel>();
            if (result != null)
            {
                ReportModel.MachineInvNo = InvNo = result.Inr;
                ReportModel.MachineText = MachineText = result.Text;
                // The label joins inventory number and text with a space, for example "M12 Crane".
                Equipment = result.Inr + " " + result.Text;

                await SaveAsync();
                await LoadReportDocumentsAsync();
            }
        }
        #endregion

        #region Project

        public string ConstructionSite
        {
            get
            {
                return _constructionSite;
            }

            private set
            {
                SetProperty(ref _constructionSite, value);
            }
        }

        public ICommand SelectConstructionSiteCommand => _selectConstructionSiteCommand ??
                                                         (_selectConstructionSiteCommand = new MvxAsyncCommand(SelectConstructionSiteAsync));

        /// <summary>
        /// The model keeps the order number and description in separate fields; the form shows them
        /// joined with a space.
        /// </summary>
        private async Task SelectConstructionSiteAsync()
        {
            if (ReportModel == null)
            {
                return;
            }

            var result = await this.NavigateResultAsync<ProjectPickerViewModel, ProjectModel>();
            if (result != null)
            {
                ReportModel.ConstructionSite = result.OrderNo;
                ReportModel.ConstructionSiteDescription = result.Description;
                ConstructionSite = $"{result.OrderNo} {result.Description}";
                await SaveAsync();
            }
        }
        #endregion

        #region LocationPlace

        public string Place
        {
            get
            {
                return _place;
            }

            // ReportModel must already be set because this setter writes to it unconditionally. It
            // saves on every set, even when the value did not change.
            set
            {
                SetProperty(ref _place, value);
                ReportModel.Place = value;
                SaveAsync();
            }
        }

        public ICommand LocalePlaceCommand => _locatePlaceCommand ??
                                              (_locatePlaceCommand = new MvxAsyncCommand(LocalePlaceAsync));

        /// <summary>
        /// Without location permission, it only shows a toast.
        /// </summary>
        private async Task LocalePlaceAsync()
        {
            var requestHasPermission = await _permissions.RequestLocationWhenInUsePermissionAsync(_deviceInfoAdapter);

            if (!requestHasPermission)
            {
                Dialogs.ErrorToast(Resources["ServiceEditFormPageDialogLocationAddressErrorNoPermission"]);
                return;
            }

            // The loading dialog's cancel button cancels this token, which is passed on to the
            // address lookup.
            var tokenSource = new System.Threading.CancellationTokenSource();
            using (Dialogs.Loading(
                Resources["ServiceEditFormPageDialogLocationAddressTitle"],
                () => tokenSource.Cancel(),
                Resources["ServiceEditFormPageDialogLocationAddressButtonCancel"]))
            {
                var response = await _geolocationService.LocateAddressAsync(tokenSource.Token);
                if (response.IsOk)
                {
                    // Going through the Place setter also writes the address into the model and
                    // saves it.
                    Place = response.Data;
                }
                else if (response.HasError)
                {
                    Dialogs.ErrorToast(response.Error);
                }
            }
        }
        #endregion

        #region Text

        public string Text
        {
            get
            {
                return _text;
            }

            // Like Place, this writes through to the model and saves. It calls InvalidateStatus
            // first, so for a planned maintenance report the save already includes the InWork
            // status.
            set
            {
                SetProperty(ref _text, value);
                ReportModel.Text = value;
                InvalidateStatus();
                SaveAsync();
            }
        }

        /// <summary>
        /// Derived from StatusValue, whose setter raises the change for this value.
        /// </summary>
        public string StatusText => StatusValue.GetDisplayedString(Resources);
        public ReportStatus StatusValue
        {
            get
            {
                return _statusValue;
            }

            set
            {
                if (SetProperty(ref _statusValue, value))
                {
                    RaisePropertyChanged(() => StatusText);
                }
            }
        }

        /// <summary>
        /// Changes only maintenance reports whose status is Planned, and sets them to InWork; any
        /// other status, such as Done, is left alone. It does not save by itself. The Text setter
        /// saves right after, while item and material saves leave the new status for the next
        /// header save.
        /// </summary>
        private void InvalidateStatus()
        {
            if (MaintenanceGuid != default && StatusValue == ReportStatus.Planned)
            {
                ReportModel.Status = StatusValue = ReportStatus.InWork;
            }
        }

        /// <summary>
        /// The chosen label is mapped back to a status by comparing it with the three localized
        /// texts.
        /// </summary>
        private async Task ChooseReportStatusAsync()
        {
            var statusInWork = ReportStatus.InWork.GetDisplayedString(Resources);
            var statusDone = ReportStatus.Done.GetDisplayedString(Resources);
            var statusNotPerformed = ReportStatus.NotPerformed.GetDisplayedString(Resources);

            var result = await Dialogs.ActionSheetAsync(
                Resources["ServiceEditFormPageDialogReportStatusTitle"],
                Resources["ServiceEditFormPageDialogReportStatusCancel"],
                null,
                CancellationToken.None,
                statusInWork,
                statusDone,
                statusNotPerformed);

            // A cancelled sheet returns the cancel text, so neither the status nor storage
            // changes.
            if (result != Resources["ServiceEditFormPageDialogReportStatusCancel"])
            {
                if (result == statusInWork)
                {
                    ReportModel.Status = StatusValue = ReportStatus.InWork;
                }
                else if (result == statusDone)
                {
                    ReportModel.Status = StatusValue = ReportStatus.Done;
                }
                else if (result == statusNotPerformed)
                {
                    ReportModel.Status = StatusValue = ReportStatus.NotPerformed;
                }

                await SaveAsync();
            }
        }
        #endregion

        #region Conter-reading (H)

        /// <summary>
        /// Returns the last value that parsed successfully, not the text being typed.
        /// </summary>
        public decimal ConterReadingH => ReportModel.ValueH;

        public string ConterReadingHStr
        {
            get
            {
                return _conterReadingHStr;
            }

            // Unchanged text returns without saving. Empty or null text leaves both ValueH and the
            // error flag as they were. For example, clearing a field that held 12.5 keeps 12.5 in
            // the model.
            set
            {
                var valueDidChange = SetProperty(ref _conterReadingHStr, value);
                if (!valueDidChange)
                {
                    return;
                }

                if (string.IsNullOrEmpty(_conterReadingHStr))
                {
                    return;
                }

                if (_conterReadingHStr.TryParse(out decimal decimalValue))
                {
                    // model update
                    ReportModel.ValueH = decimalValue;
                    HasConterReadingHParsingError = false;
                }
                else
                {
                    HasConterReadingHParsingError = true;
                }

                // Saves even after a failed parse; the model then still holds its previous value.
                SaveAsync();
            }
        }

        public bool HasConterReadingHParsingError
        {
            get
            {
                return _hasConterReadingHParsingError;
            }

            private set
            {
                SetProperty(ref _hasConterReadingHParsingError, value);
            }
        }
        #endregion

        #region Conter-reading (Km)

        /// <summary>
        /// Returns the last kilometre value that parsed successfully.
        /// </summary>
        public decimal ConterReadingKm => ReportModel.ValueKm;

        public string ConterReadingKmStr
        {
            get
            {
                return _conterReadingKmStr;
            }

            // Follows the same rules as the hour counter: unchanged or empty text returns early,
            // and a failed parse sets the error flag but keeps the old model value.
            set
            {
                var valueDidChange = SetProperty(ref _conterReadingKmStr, value);
                if (!valueDidChange)
                {
                    return;
                }

                if (string.IsNullOrEmpty(_conterReadingKmStr))
                {
                    return;
                }

                if (_conterReadingKmStr.TryParse(out decimal decimalValue))
                {
                    // model update
                    ReportModel.ValueKm = decimalValue;
                    HasConterReadingKmParsingError = false;
                }
                else
                {
                    HasConterReadingKmParsingError = true;
                }

                SaveAsync();
            }
        }

        public bool HasConterReadingKmParsingError
        {
            get
            {
                return _hasConterReadingKmParsingError;
            }

            private set
            {
                SetProperty(ref _hasConterReadingKmParsingError, value);
            }
        }
        #endregion

        #region Employees
        /// <summary>
        /// One row per employee; each row holds that employee's profession and wage-type items.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<EmployeeReportItemViewModel> Employees { get; }

        public ICommand AddEmployeeCommand => _addEmployeeCommand ??
                                              (_addEmployeeCommand = new MvxAsyncCommand(AddEmployeeAsync));

        /// <summary>
        /// The parameter is the employee row that receives the new items.
        /// </summary>
        public ICommand AddEmployeeReportDataToEmployeeCommand => _addEmployeeReportDataToEmployeeCommand ??
                                                                  (_addEmployeeReportDataToEmployeeCommand = new ExtendedMvxAsyncCommand<EmployeeReportItemViewModel>(async (EmployeeReportItemViewModel item) => { await this.AddEmployeeReportDataToEmployeeAsync(item); }));

        /// <summary>
        /// This one instance is assigned to every employee item's SaveCommand.
        /// </summary>
        public ICommand SaveReportItemDataCommand => _saveReportItemDataCommand ??
                                                     (_saveReportItemDataCommand = new ExtendedMvxAsyncCommand<IReportItemViewModel>(SaveReportItemsDataAsync));

        public ICommand DeleteEmployeeCommand => _deleteEmployeeCommand ??
                                                 (_deleteEmployeeCommand = new ExtendedMvxAsyncCommand<EmployeeReportItemViewModel>(DeleteEmployeeAsync));

        public ICommand DeleteReportItemDataCommand => _deleteReportItemDataCommand ??
                                                       (_deleteReportItemDataCommand = new ExtendedMvxAsyncCommand<IReportItemViewModel>(DeleteReportItemDataAsync));

        public ICommand OpenTimeReportingViewCommand => _openTimeReportingViewCommand ??
                                                        (_openTimeReportingViewCommand = new ExtendedMvxAsyncCommand<EmployeeProfessionReportItemViewModel>(OpenTimeReportingAsync));

        #region ExecuteCommandMethods

        /// <summary>
        /// Functions are loaded once before the loop. If that load fails, the list is empty and no
        /// automatic profession is added. Picked employees whose Inr matches an existing row's
        /// InvNo are skipped with a message. The check includes rows added earlier in the same
        /// loop.
        /// </summary>
        private async Task AddEmployeeAsync()
        {
            if (ReportModel == null)
            {
                return;
            }

            var employees = await this.NavigateResultAsync<EmployeePickerViewModel, IList<EmployeeModel>>();
            if (employees == null)
            {
                return;
            }

            using (Dialogs.Loading(Resources["ServiceEditFormPageDialogWorking"]))
            {
                var functionsResponse = await _pickerService.GetFunctionsAsync();
                var functions = functionsResponse.IsOk ? functionsResponse.Data : System.Linq.Enumerable.Empty<FunctionItemViewModel>();
                foreach (var employee in employees)
                {
                    if (Employees.Any(next => next.InvNo == employee.Inr))
                    {
                        ShowMessage(string.Format(Resources["ServiceEditFormPageEmployessAlreadyAdded"], employee.SuchName));
                        continue;
                    }

                    var reportEmployee = await _reportsService.CreateNewEmployeeDataAsync(ReportModel.Guid, employee);
                    // The row is added before its profession, because SaveReportItemsDataAsync
                    // finds the owner by searching Employees. If the row were added later, the
                    // profession would not be saved.
                    Employees.Add(reportEmployee);

                    // add also the profession if employee has one
                    if (!string.IsNullOrEmpty(reportEmployee.InrFunk))
                    {
                        var function = functions.FirstOrDefault(next => next.Id == reportEmployee.InrFunk);
                        if (function != null)
                        {
                            await this.AddProfessionDataToEmployeeAsync(function.Model, reportEmployee);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With the absences-and-expenses feature, one picker returns functions, absences and
        /// expenses; a null list counts as empty. Absences and expenses are both added as wage-type
        /// items after the functions. Without the feature, only professions can be picked. A
        /// cancelled or empty selection returns before the loading dialog appears.
        /// </summary>
        private async Task AddEmployeeReportDataToEmployeeAsync(EmployeeReportItemViewModel summary)
        {
            if (await _domainService.IsReportAbsencesAndExpensesFeatureAvailableAsync())
            {
                var dataLists = (await this.NavigateResultAsync<EmployeeReportPickerViewModel, EmployeeReportPickerViewModel.OutData>());
                if (dataLists == null || !dataLists.Any())
                {
                    return;
                }

                var functions = dataLists.Functions ?? System.Linq.Enumerable.Empty<FunctionModel>();
                var absences = dataLists.Absences ?? System.Linq.Enumerable.Empty<WageTypeResponseModel>();
                var expenses = dataLists.Expenses ?? System.Linq.Enumerable.Empty<WageTypeResponseModel>();

                using (Dialogs.Loading(Resources["ServiceEditFormPageDialogWorking"]))
                {
                    foreach (var function in functions)
                    {
                        await this.AddProfessionDataToEmployeeAsync(function, summary);
                    }

                    foreach (var wageType in absences.Concat(expenses))
                    {
                        await this.AddWageDataToEmployeeAsync(wageType, summary);
                    }
                }
            }
            else
            {
                var professions = await this.NavigateAsync<FunctionPickerViewModel, FunctionPickerViewModel.Mode, IList<FunctionModel>>(FunctionPickerViewModel.Mode.Professions);
                if (professions == null || !professions.Any())
                {
                    return;
                }

                using (Dialogs.Loading(Resources["ServiceEditFormPageDialogWorking"]))
                {
                    foreach (var profession in professions)
                    {
                        await this.AddProfessionDataToEmployeeAsync(profession, summary);
                    }
                }
            }
        }

        /// <summary>
        /// A null result from the service shows a database error and adds nothing. Otherwise the
        /// item is wired, added and saved at once, which also recalculates the employee's summary.
        /// </summary>
        private async Task AddProfessionDataToEmployeeAsync(FunctionModel functionModel, EmployeeReportItemViewModel employeeViewModel)
        {
            if (ReportModel == null)
            {
                return;
            }

            var reportProfession = await _reportsService.CreateNewProfessionDataAsync(ReportModel.Guid, employeeViewModel.Model, functionModel);
            if (reportProfession == null)
            {
                ShowError(Resources["ServiceEditFormPageErrorDatabaseFailure"]);
                return;
            }

            reportProfession.SaveCommand = SaveReportItemDataCommand;
            // The item must already be in the row's ReportItems, because SaveReportItemsDataAsync
            // finds its owner with Contains.
            employeeViewModel.ReportItems.Add(reportProfession);

            await SaveReportItemsDataAsync(reportProfession);
        }

        /// <summary>
        /// Same flow as for professions, for an absence or expense wage type.
        /// </summary>
        private async Task AddWageDataToEmployeeAsync(WageTypeResponseModel wageDataModel, EmployeeReportItemViewModel employeeViewModel)
        {
            if (ReportModel == null)
            {
                return;
            }

            var reportWageType = await _reportsService.CreateNewWageTypeDataAsync(ReportModel.Guid, employeeViewModel.Model, wageDataModel);
            if (reportWageType == null)
            {
                ShowError(Resources["ServiceEditFormPageErrorDatabaseFailure"]);
                return;
            }

            reportWageType.SaveCommand = SaveReportItemDataCommand;
            employeeViewModel.ReportItems.Add(reportWageType);

            await SaveReportItemsDataAsync(reportWageType);
        }

        /// <summary>
        /// An item that belongs to no employee row is not saved. The summary is recalculated and
        /// the status checked only when the update succeeds.
        /// </summary>
        private async Task SaveReportItemsDataAsync(IReportItemViewModel item)
        {
            var employee = Employees.FirstOrDefault(next => next.ReportItems.Contains(item));
            if (employee == null)
            {
                return;
            }

            var result = await _reportsService.UpdateDataAsync(item.Model);
            if (result)
            {
                employee.CalculateSummary();
                InvalidateStatus();
            }
        }

        /// <summary>
        /// Only the child items go through DeleteDataAsync. The row is removed from Employees once
        /// every child has been deleted, and a row without items is removed right after
        /// confirmation.
        /// </summary>
        private async Task DeleteEmployeeAsync(EmployeeReportItemViewModel item)
        {
            var confirmed = await Dialogs.ConfirmAsync(
                string.Format(Resources["ServiceEditFormPageDialogTitleDeleteEmployeeConfirmation"], item.Name),
                Resources["ServiceEditFormPageDialogTitleDeleteConfirmation"],
                Resources["ServiceEditFormPageDialogButtonDelete"],
                Resources["ServiceEditFormPageDialogButtonCancel"]);

            if (!confirmed)
            {
                return;
            }

            foreach (var child in item.ReportItems)
            {
                var result = await _reportsService.DeleteDataAsync(child.Model);
                if (!result)
                {
                    // if found one error, stop removing the parent and all the children
                    return;
                }
            }

            Employees.Remove(item);
        }

        /// <summary>
        /// The owning row is looked up after confirmation. The summary is recalculated only when
        /// the storage delete succeeded and the item was really removed from the row.
        /// </summary>
        private async Task DeleteReportItemDataAsync(IReportItemViewModel item)
        {
            var confirmed = await Dialogs.ConfirmAsync(
                string.Format(Resources["ServiceEditFormPageDialogMessageDeleteConfirmation"], item.Text),
                Resources["ServiceEditFormPageDialogTitleDeleteConfirmation"],
                Resources["ServiceEditFormPageDialogButtonDelete"],
                Resources["ServiceEditFormPageDialogButtonCancel"]);

            if (!confirmed)
            {
                return;
            }

            var employee = Employees.FirstOrDefault(next => next.ReportItems.Contains(item));
            if (employee == null)
            {
                return;
            }

            var result = await _reportsService.DeleteDataAsync(item.Model);
            if (result && employee.ReportItems.Remove(item))
            {
                employee.CalculateSummary();
            }
        }

        /// <summary>
        /// Executed from ViewAppearing each time the view shows.
        /// </summary>
        public ICommand InvalidateLastOpenedEmployeeDetailCommand
        {
            get
            {
                return _invalidateLastOpenedEmployeeDetailCommand ?? (_invalidateLastOpenedEmployeeDetailCommand = new MvxAsyncCommand(InvalidateLastOpenedEmployeeDetailAsync));
            }
        }

        private async Task InvalidateLastOpenedEmployeeDetailAsync()
        {
            if (_lastOpenedEmployeeDetailId == 0)
            {
                return;
            }

            // The cast relies on the id having been stored by OpenTimeReportingAsync, which only
            // ever receives profession items.
            var item = (EmployeeProfessionReportItemViewModel)Employees.SelectMany(next => next.ReportItems).Where(next => next.Model.RowId == _lastOpenedEmployeeDetailId).FirstOrDefault();
            if (item != null)
            {
                await _reportsService.ReloadEmployeeDetailAsync(item);

                Employees.Where(next => next.ReportItems.Contains(item)).FirstOrDefault()?.CalculateSummary();
            }

            // Reset whether or not the item was found, so each opening triggers at most one
            // reload.
            _lastOpenedEmployeeDetailId = 0;
        }

        /// <summary>
        /// If the service refuses, a message is shown and nothing is recorded.
        /// </summary>
        private async Task OpenTimeReportingAsync(EmployeeProfessionReportItemViewModel item)
        {
            if (!await _reportsService.CanOpenTimeRecordingDialogAsync(item))
            {
                this.ShowMessage(this.Resources["ServiceEditFormPageCantOpenTimeRecording"]);
                return;
            }

            // The RowId is recorded before navigating, so the detail is reloaded when this view
            // appears again.
            _lastOpenedEmployeeDetailId = item.Model.RowId;
            await this.NavigateAsync<TimeReportingViewModel, ReportEmployeeDetailModel>(item.Model);
        }
        #endregion //ExecuteCommandMethods
        #endregion //Employees

        #region Materials
        public System.Collections.ObjectModel.ObservableCollection<MaterialReportItemViewModel> Materials { get; }

        public ICommand AddMaterialCommand => _addMaterialCommand ??
                                              (_addMaterialCommand = new ExtendedMvxAsyncCommand(AddMaterialAsync));

        public ICommand DeleteMaterialCommand => _deleteMaterialCommand ??
                                                 (_deleteMaterialCommand = new ExtendedMvxAsyncCommand<MaterialReportItemViewModel>(DeleteMaterialAsync));

        public ICommand SaveMaterialDataCommand => _saveMaterialDataCommand ??
                                                   (_saveMaterialDataCommand = new ExtendedMvxAsyncCommand<MaterialReportItemViewModel>(SaveMaterialDataAsync));

        #region ExecuteCommandMethods

        /// <summary>
        /// Materials are chosen with the function picker in its default mode. A null result
        /// returns; an empty list adds nothing. Each pick is created, wired to the shared save
        /// command, added and saved in turn.
        /// </summary>
        private async Task AddMaterialAsync()
        {
            if (ReportModel == null)
            {
                return;
            }

            var materials = await this.NavigateAsync<FunctionPickerViewModel, FunctionPickerViewModel.Mode, IList<FunctionModel>>(FunctionPickerViewModel.Mode.Default);
            if (materials == null)
            {
                return;
            }

            foreach (var material in materials)
            {
                var materialDataModel = await _reportsService.CreateNewMaterialDataAsync(ReportModel.Guid, material);

                materialDataModel.SaveCommand = SaveMaterialDataCommand;
                Materials.Add(materialDataModel);

                await SaveMaterialDataAsync(materialDataModel);
            }
        }

        /// <summary>
        /// The update result is not checked, and InvalidateStatus runs in either case.
        /// </summary>
        private async Task SaveMaterialDataAsync(MaterialReportItemViewModel item)
        {
            await _reportsService.UpdateDataAsync(item.Model);
            InvalidateStatus();
        }

        /// <summary>
        /// The row leaves Materials only when the service reports that the delete succeeded.
        /// </summary>
        private async Task DeleteMaterialAsync(MaterialReportItemViewModel item)
        {
            var confirmed = await Dialogs.ConfirmAsync(
                string.Format(
                    Resources["ServiceEditFormPageDialogMessageDeleteConfirmation"],
                    item.Text),
                Resources["ServiceEditFormPageDialogTitleDeleteConfirmation"],
                Resources["ServiceEditFormPageDialogButtonDelete"],
                Resources["ServiceEditFormPageDialogButtonCancel"]);

            if (!confirmed)
            {
                return;
            }

            var result = await _reportsService.DeleteDataAsync(item.Model);
            if (result)
            {
                Materials.Remove(item);
            }
        }
        #endregion //ExecuteCommandMethods
        #endregion //Materials

        #region Documents

        public DocumentsBrowserViewModel DocumentsBrowserViewModel
        {
            get
            {
                return _documentsBrowserViewModel;
            }

            set
            {
                SetProperty(ref _documentsBrowserViewModel, value);
            }
        }
        #endregion

        /// <summary>
        /// A response with an error shows a toast and returns an empty list. A response with no
        /// data returns an empty list silently. Otherwise only favorites are kept. The other two
        /// favorite loaders follow the same pattern.
        /// </summary>
        private async Task<IList<EmployeeItemViewModel>> GetFavoriteEmployeesAsync()
        {
            var employeesResponse = await _pickerService.GetEmployeesAsync();
            if (employeesResponse.HasError)
            {
                Dialogs.ErrorToast(string.Format(Resources["ServiceEditFormPageErrorCannotGetFavoriteData"], employeesResponse.Error));
                return System.Array.Empty<EmployeeItemViewModel>();
            }

            if (!employeesResponse.HasData)
            {
                return System.Array.Empty<EmployeeItemViewModel>();
            }

            return employeesResponse.Data.Where(next => next.IsFavorite).ToList();
        }

        private async Task<IList<FunctionItemViewModel>> GetFavoriteFunctionsAsync()
        {
            var functionsResponse = await _pickerService.GetFunctionsAsync();
            if (functionsResponse.HasError)
            {
                Dialogs.ErrorToast(string.Format(Resources["ServiceEditFormPageErrorCannotGetFavoriteData"], functionsResponse.Error));
                return System.Array.Empty<FunctionItemViewModel>();
            }

            if (!functionsResponse.HasData)
            {
                return System.Array.Empty<FunctionItemViewModel>();
            }

            return functionsResponse.Data.Where(next => next.IsFavorite).ToList();
        }

        private async Task<IList<WageTypePickerItemViewModel>> GetFavoriteWageTypesAsync()
        {
            // When the feature is unavailable, no request is made, so prefill adds no wage-type
            // items.
            if (!await _domainService.IsReportAbsencesAndExpensesFeatureAvailableAsync())
            {
                return Array.Empty<WageTypePickerItemViewModel>();
            }

            var response = await _pickerService.GetWageTypesAsync();
            if (response.HasError)
            {
                Dialogs.ErrorToast(string.Format(Resources["ServiceEditFormPageErrorCannotGetFavoriteData"], response.Error));
                return Array.Empty<WageTypePickerItemViewModel>();
            }

            if (!response.HasData)
            {
                return Array.Empty<WageTypePickerItemViewModel>();
            }

            return response.Data.Where(next => next.IsFavorite).ToList();
        }

        /// <summary>
        /// Returns the service error text, or null on success. Only when the response data is true
        /// are the report marked transmitted and the form made read-only.
        /// </summary>
        private async Task<string> SubmitReportAsync()
        {
            var response = await _reportSubmittingService.SubmitAsync(ReportModel);
            if (response.HasError)
            {
                return response.Error;
            }

            if (response.Data)
            {
                IsReadOnly = ReportModel.IsTransmitted = true;
            }

            return null;
        }

        /// <summary>
        /// Each single-model constructor sets exactly one source model. The four-argument one also
        /// carries submit and delete commands that Prepare uses instead of this view model's own
        /// commands.
        /// </summary>
        [MvvmCross.Preserve(AllMembers = true)]
        public class InData
        {
            public InData(MachineModel model)
            {
                MachineModel = model;
            }

            public InData(ReportModel reportModel)
            {
                ReportModel = reportModel;
            }

            public InData(PlannedMaintenanceModel maintenanceModel)
            {
                MaintenanceModel = maintenanceModel;
            }

            public InData(
                ReportModel reportModel,
                ICommand submitCommand,
                ICommand deleteCommand)
            {
                ReportModel = reportModel;
                SumitCommand = submitCommand;
                DeleteCommand = deleteCommand;
            }

            #region Properties
            /// <summary>
            /// When null, Prepare's assignment leaves the view model's own submit command in use.
            /// </summary>
            public ICommand SumitCommand { get; }

            public ICommand DeleteCommand { get; }
            #endregion

            #region Models
            public MachineModel MachineModel { get; }

            public ReportModel ReportModel { get; }

            public PlannedMaintenanceModel MaintenanceModel { get; }
            #endregion
        }
    }
}
