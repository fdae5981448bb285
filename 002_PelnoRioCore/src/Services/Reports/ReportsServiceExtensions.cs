/*
 * Creates a report through the service, sets today's date, a default activity and Done status,
 * then saves it with an update before returning it.
 */
using System.Threading.Tasks;
using MvvmCross;
using PelnoRio.Core.Models.Reports;

namespace PelnoRio.Core.Services.Reports
{
    [Preserve(AllMembers = true)]
    public static class ReportsServiceExtensions
    {
        public static async Task<ReportModel> CreateNewAsync(this IReportsService self)
        {
            var model = await self.CreateEmptyAsync(default(System.Guid));
            model.Date = System.DateTime.Today;
            model.Activity = "Diverses";
            model.Status = ReportStatus.Done;
            // Awaited before returning, so callers get the model only after the update completes.
            await self.UpdateAsync(model);
            return model;
        }
    }
}
