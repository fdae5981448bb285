using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.ViewModels.Reports;

namespace PelnoRio.Core.Services.Reports
{
	/// <summary>
	/// The activity checklist of a report and the items ticked on it.
	/// </summary>
	[Preserve(AllMembers = true)]
	public interface IActivityChecklistService
	{
		Task<ApiClientResponse<IList<ActivityChecklistGrouping>, string>> GetChecklistAsync(ReportModel model);

		Task<bool> AddAsync(ReportModel model, string group, string text);

		Task<bool> RemoveAsync(ReportModel model, string group, string text);
	}
}
