/*
 * Shows a working-hours report for one date as a DataTable. Prepare only stores the starting date
 * from the navigation parameter and does not load anything. RefreshReportAsync fetches the table
 * for ReportDate from the report service and sets IsReportEmpty from its row count. The date
 * command opens a date prompt and, when the user confirms, stores the new date and refreshes the
 * report.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.Services.Reports;

namespace PelnoRio.Core.ViewModels.Reports
{
    [Preserve(AllMembers = true)]
    public class WorkingHoursReportViewModel : ViewModelBase<DateTime>
    {
        private readonly IWorkingHoursReportService _workingHoursReportService;
        private ICommand _closeCommand;
        private DateTime _reportDate;
        private ICommand _selectDateCommand;
        private DataTable _employeesDataTable;
        private bool _isReportEmpty;

        public ReportModel ReportModel { get; private set; }

        public WorkingHoursReportViewModel(IWorkingHoursReportService workingHoursReportService,
            ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter, IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService, ILoggerFactory loggerFactory) : base(localeAdapter,
            deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _workingHoursReportService = workingHoursReportService;
        }

        #region Commands

        public ICommand CloseCommand => _closeCommand ??= new ExtendedMvxAsyncCommand(CloseAsync);

        #endregion

        public override void Prepare(DateTime parameter)
        {
            ReportDate = parameter;
        }

        public DateTime ReportDate
        {
            get => _reportDate;
            set => SetProperty(ref _reportDate, value);
        }

        public ICommand SelectDateCommand => _selectDateCommand ??= new MvxAsyncCommand(SelectDateAsync);

        private async Task SelectDateAsync()
        {
            // The date prompt is skipped while a refresh is running, so this command cannot start
            // a second report request on top of one in progress.
            if (IsBusy)
            {
                return;
            }
            
            var result = await Dialogs.DatePromptAsync(new DatePromptConfig
            {
                Title = Resources["ServiceEditFormPageDialogSelectDate"],
                SelectedDate = ReportDate,
                iOSPickerStyle = iOSPickerStyle.Compact
            });
            
            // Cancelling the dialog keeps both the old date and the old report.
            if (result.Ok)
            {
                ReportDate = result.SelectedDate;
                await RefreshReportAsync();
            }
        }

        public DataTable EmployeesDataTable
        {
            get => _employeesDataTable;
            set => SetProperty(ref _employeesDataTable, value);
        }

        public bool IsReportEmpty
        {
            get => _isReportEmpty;
            set => SetProperty(ref _isReportEmpty, value);
        }

        /// <summary>
        /// The busy flag is set before the service call and cleared after it, also when the call
        /// throws.
        /// </summary>
        public async Task RefreshReportAsync()
        {
            IsBusy = true;
            try
            {
                // ConfigureAwait(false) lets the property assignments after the await run on a
                // thread other than the caller's.
                EmployeesDataTable = await _workingHoursReportService.GetWorkingHoursReportData(ReportDate).ConfigureAwait(false);
                // IsReportEmpty is true only for a table with zero rows.
                IsReportEmpty = EmployeesDataTable.Rows.Count == 0;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
