/*
 * Wraps a single maintenance history entry for display, exposing it as Model with change
 * notification.
 */
using System;
using Microsoft.Extensions.Logging;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.API.History;

namespace PelnoRio.Core.ViewModels.History
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class MaintenanceHistoryItemViewModel : ViewModelBase<MaintenanceHistoryItem>
    {
        private MaintenanceHistoryItem _model;
        public MaintenanceHistoryItem Model
        {
            get => _model;
            private set => SetProperty(ref _model, value);
        }

        public MaintenanceHistoryItemViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, loggerFactory)
        {
        }

        public override void Prepare(MaintenanceHistoryItem parameter)
        {
            // A null entry is rejected at once, so Model is never null after Prepare.
            Model = parameter ?? throw new ArgumentNullException(nameof(parameter));
        }
    }
}
