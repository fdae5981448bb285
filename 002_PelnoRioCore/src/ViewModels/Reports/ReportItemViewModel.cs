/*
 * Wraps one report for a list row, exposing its date, activity, localized status, transmitted flag
 * and a combined machine caption. The list filters rows through Apply and toggles IsSelected for
 * bulk submission. Reload re-prepares from a model and raises change notifications for every
 * displayed property.
 */
using PelnoRio.Core.Adapters;
using System;
using System.Diagnostics;

using PelnoRio.Core.Localization;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Services.Reports;
using MvvmCross.Logging;
using MvvmCross.Commands;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace PelnoRio.Core.ViewModels.Reports
{
	[MvvmCross.Preserve(AllMembers = true)]
	public class ReportItemViewModel : ViewModelBase<ReportModel>, IFilterable
	{
		public ReportModel Model { get; private set; }

		public DateTime Date => Model.Date;

		public string Activity => Model.Activity;
		/// <summary>
		/// The status is turned into text with the localized resources supplied through the
		/// constructor.
		/// </summary>
		public string StatusText => Model.Status.GetDisplayedString(Resources);
		public bool IsTransmitted => Model.IsTransmitted;

		public string Details { get; private set; }
		private bool _isSelected;
		public bool IsSelected
		{
			get => _isSelected;
			set => SetProperty(ref _isSelected, value);
		}

		public ReportItemViewModel(ILocaleAdapter localeAdapter) : base(localeAdapter, null)
		{
		}

		public override void Prepare(ReportModel parameter)
		{
			Model = parameter ?? throw new ArgumentNullException(nameof(parameter));

			// For example, MachineInvNo "M7" and MachineText "Crane" give "M7 - Crane".
			Details = $"{Model.MachineInvNo} - {Model.MachineText}";
		}

		public bool Apply(string filter)
		{
			// An empty filter matches every row.
			if (string.IsNullOrEmpty(filter)) return true;

			// Case-insensitive substring match on the activity or on the machine caption. A null
			// field counts as no match.
			if (Activity?.Contains(filter, StringComparison.InvariantCultureIgnoreCase) == true) return true;
			if (Details?.Contains(filter, StringComparison.InvariantCultureIgnoreCase) == true) return true;

			return false;
		}

		internal void Reload()
		{
			Reload(Model);
		}

		/// <summary>
		/// Prepare recomputes Details, and the notifications make bound views refresh values read
		/// from the model.
		/// </summary>
		internal void Reload(ReportModel reportModel)
		{
			Prepare(reportModel);

			RaisePropertiesChanged(
				nameof(Date),
				nameof(Activity),
				nameof(StatusText),
				nameof(IsTransmitted),
				nameof(Details)
			);
		}
	}
}
