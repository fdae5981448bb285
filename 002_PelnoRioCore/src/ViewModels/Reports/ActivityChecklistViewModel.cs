/*
 * Loads the checklist for one report and lets the user tick or untick its entries. Prepare stores
 * the report and must run before Initialize, which reads its transmitted flag and passes the
 * report to the checklist service. The service returns the grouped entries. Each tap on an entry
 * goes through the selection command, which asks the service to add or remove the entry for that
 * report and then flips the item's IsSelected. Taps are ignored while loading and once the report
 * is read-only.
 */
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.Services.Reports;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Navigation;

namespace PelnoRio.Core.ViewModels.Reports
{
    [Preserve(AllMembers = true)]
    public class ActivityChecklistViewModel : ViewModelBase<ReportModel>
    {
        /// <summary>
        /// Supplies the checklist data and records each add or remove for the current report.
        /// </summary>
        private readonly IActivityChecklistService _checklistService;

        public ActivityChecklistViewModel(
            IActivityChecklistService checklistService,
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory
            ) : base(
                localeAdapter,
                deviceInfoAdapter,
                dialogs,
                navigationService,
                loggerFactory
            )
        {
            _checklistService = checklistService;
        }

        //--------------------------------------------------------------------
        #region Properties

        public ReportModel ReportModel { get; private set; }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            private set => SetProperty(ref _isReadOnly, value);
        }

        public IList<ActivityChecklistGrouping> Checklist
        {
            get => _checklist;
            private set => SetProperty(ref _checklist, value);
        }
        #endregion
        //--------------------------------------------------------------------

        //--------------------------------------------------------------------
        #region Commands

        public ICommand ChangeItemSelectionCommand => _changeItemSelectionCommand ?? 
            (_changeItemSelectionCommand = new ExtendedMvxAsyncCommand<ActivityChecklistItemViewModel>(ChangeItemSelectionAsync));

        #endregion
        //--------------------------------------------------------------------

        //--------------------------------------------------------------------
        #region Public methods

        public override void Prepare(ReportModel parameter) => ReportModel = parameter ?? throw new ArgumentNullException(nameof(parameter));

        public override async Task Initialize()
        {
            // Setting IsBusy before the fetch also makes ChangeItemSelectionAsync return early, so
            // taps during loading are dropped.
            IsBusy = true;
            await base.Initialize();

            // A transmitted report is shown but cannot be changed. This flag is checked on every
            // selection change.
            IsReadOnly = ReportModel.IsTransmitted;

            var result = await _checklistService.GetChecklistAsync(ReportModel);
            // When the result is neither ok nor carries an error, Checklist keeps its previous
            // value (null on first load) and no message is shown.
            if (result.IsOk)
            {
                Checklist = result.Data;
            }
            else if (result.HasError)
            {
                ShowError(string.Format(Resources["ActivityChecklistPageErrorLoading"], result.Error));
            }

            // Reached only when the service call returns normally.
            IsBusy = false;
        }

        #endregion
        //--------------------------------------------------------------------

        //--------------------------------------------------------------------
        #region Private methods

        private async Task ChangeItemSelectionAsync(ActivityChecklistItemViewModel item)
        {
            // Both guards return without a message, so a dropped tap leaves the item's tick
            // unchanged.
            if (IsBusy)
            {
                return;
            }

            if (IsReadOnly)
            {
                return;
            }

            // The current flag decides the direction: a ticked item is removed from the report and
            // an unticked one is added. The flag is flipped only after the awaited service call
            // completes, so an exception from the service leaves the displayed state as it was.
            if (item.IsSelected)
            {
                await _checklistService.RemoveAsync(ReportModel, item.Group, item.Title);
                item.IsSelected = false;
            }
            else
            {
                await _checklistService.AddAsync(ReportModel, item.Group, item.Title);
                item.IsSelected = true;
            }
        }

        #endregion
        //--------------------------------------------------------------------


        //--------------------------------------------------------------------
        #region Fields

        private bool _isReadOnly;
        private IList<ActivityChecklistGrouping> _checklist;

        private ICommand _changeItemSelectionCommand;

        #endregion
        //--------------------------------------------------------------------


    }
}
