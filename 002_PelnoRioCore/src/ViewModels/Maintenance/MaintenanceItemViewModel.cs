/*
 * Wraps one planned maintenance as a list row. Prepare stores the model and builds Text as
 * inventory number, dash and description, and the other properties read the model directly. Apply
 * lets a list filter match the row by substring.
 */
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.API.Maintenance;
using System;

namespace PelnoRio.Core.ViewModels.Maintenance
{
	[MvvmCross.Preserve(AllMembers = true)]
	public class MaintenanceItemViewModel : ViewModelBase<PlannedMaintenanceModel>, IFilterable
	{
		#region Properties

		public new PlannedMaintenanceModel Model { get; private set; }

		public DateTime Date => Model.GetDisplayedDate();

		public string Work => Model.Work;

		public string Status => Model.Status;

		public string Text { get; private set; }

		public string Details => Model.Bst;

		#endregion


		#region ctor

		public MaintenanceItemViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter) : base(localeAdapter, deviceInfoAdapter)
		{ }

		#endregion


		#region Overrides

		public override void Prepare(PlannedMaintenanceModel parameter)
		{
			Model = parameter ?? throw new ArgumentNullException(nameof(parameter));
			Text = $"{parameter.InvNo} - {parameter.Bez}";
		}

		#endregion


		#region IFilterable implementation

		/// <summary>
		/// A null or empty filter matches every row. Otherwise the match ignores case and checks
		/// Text, Details, Status and Work in turn, skipping null fields. For example, the filter
		/// "oil" matches a row whose Work is "Oil change" even if Text lacks it.
		/// </summary>
		public bool Apply(string filter)
		{
			if (string.IsNullOrEmpty(filter))
				return true;

			if (Text != null && Text.Contains(filter, StringComparison.InvariantCultureIgnoreCase))
				return true;

			if (Details != null && Details.Contains(filter, StringComparison.InvariantCultureIgnoreCase))
				return true;

			if (Status != null && Status.Contains(filter, StringComparison.InvariantCultureIgnoreCase))
				return true;

			if (Work != null && Work.Contains(filter, StringComparison.InvariantCultureIgnoreCase))
				return true;

			return false;
		}

		#endregion
	}
}
