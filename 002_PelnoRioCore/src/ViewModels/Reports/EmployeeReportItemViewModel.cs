/*
 * Holds one employee's identifying fields and a collection of report item rows, and sums those
 * rows' hours into a display string. Prepare copies the fields from the model. The owner fills
 * ReportItems and then calls CalculateSummary to refresh TotalHours, because nothing here
 * recalculates when the collection changes.
 */
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.API.Employees;
using PelnoRio.Core.Models.Reports;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace PelnoRio.Core.ViewModels.Reports
{
	[MvvmCross.Preserve(AllMembers = true)]
	public class EmployeeReportItemViewModel : ViewModelBase<EmployeeModel>
	{
		public EmployeeModel Model { get; private set; }

		public string InvNo { get; private set; }
		public string Name { get; private set; }
		public string InrFunk { get; private set; }

		private string _totalHours;
		public string TotalHours
		{
			get => _totalHours;
			private set => SetProperty(ref _totalHours, value);
		}

		public ObservableCollection<IReportItemViewModel> ReportItems { get; }

		public EmployeeReportItemViewModel() : base(null, null)
		{
			// The collection is given a sorting selector on each row's Id.
			ReportItems = new SortableObservableCollection<IReportItemViewModel>()
			{
				SortingSelector = item => item.Id
			};
		}

		internal void CalculateSummary()
		{
			// Only rows whose model is profession data or an absence are counted, so rows of 1.5
			// and 2 hours give 3.5 before formatting. An empty collection sums to zero.
			TotalHours = ReportItems.Where(next => next.Model.IsProfessionData() || next.Model.IsAbsence()).Sum(next => next.Value).ToShorterHumanizedString();
		}


		public override void Prepare(EmployeeModel parameter)
		{
			Model = parameter ?? throw new ArgumentNullException(nameof(parameter));
			InvNo = parameter.Inr;
			Name = parameter.SuchName;
			InrFunk = parameter.InrFunk;
		}
	}
}
