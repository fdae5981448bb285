/*
 * Extension methods that apply an edit from a time report item view model to its model, send that
 * model to the service's update call, and raise the item's change notification only when the
 * update returns true. On false, the model still holds the new values but no notification is
 * raised.
 */
using System;
using System.Threading.Tasks;
using MvvmCross;

using PelnoRio.Core.Models.API.TimeReporting;
using PelnoRio.Core.ViewModels.Reports;

namespace PelnoRio.Core.Services.Reports
{
    [Preserve(AllMembers = true)]
    public static class TimeReportingServiceExtensions
    {
        /// <summary>
        /// Deletion goes through the wrapped model, not the view model.
        /// </summary>
        public static Task<bool> DeleteTimeReportingItemAsync(this ITimeReportingService self, TimeReportingItemViewModel item)
            => self.DeleteTimeReportingItemAsync(item.Model);

        public static async Task<bool> SetNewTimeFromAsync(this ITimeReportingService self, TimeReportingItemViewModel item, TimeSpan from)
        {
            // Assigned before the update so the service receives the new start time.
            item.Model.From = from;
            if (await self.UpdateTimeReportingItemAsync(item.Model))
            {
                // Raised only after a successful update, so bindings re-read the saved model.
                item.NotifyModelChanged();
                return true;
            }
            else
            {
                return false;
            }
        }

        public static async Task<bool> SetNewTimeToAsync(this ITimeReportingService self, TimeReportingItemViewModel item, TimeSpan to)
        {
            item.Model.To = to;
            if (await self.UpdateTimeReportingItemAsync(item.Model))
            {
                item.NotifyModelChanged();
                return true;
            }
            else
            {
                return false;
            }
        }

        public static async Task<bool> SetNewWageTypeAsync(this ITimeReportingService self, TimeReportingItemViewModel item, WageTypeResponseModel wageType)
        {
            // Checked before any assignment, so a null wage type leaves the model unchanged.
            if (wageType is null)
                throw new ArgumentNullException(nameof(wageType));

            // The code and its title and group are copied together so the item stays consistent.
            item.Model.WageType = wageType.Lsta;
            item.Model.WageTypeTitle = wageType.Title;
            item.Model.WageTypeGroup = wageType.Group;

            if (await self.UpdateTimeReportingItemAsync(item.Model))
            {
                item.NotifyModelChanged();
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
