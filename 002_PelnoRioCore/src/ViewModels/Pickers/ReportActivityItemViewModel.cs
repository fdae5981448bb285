/*
 * Wraps one ReportActivityModel as a picker row with a favorite flag. Prepare must run before use:
 * it sets Model and builds SearchText from the activity's id and name, and Apply filters against
 * that text. Id formats the model's id on each read and Name returns the activity, so both need
 * Model to be set.
 */
namespace PelnoRio.Core.ViewModels.Pickers
{
	using System;
	using Helpers;
	using Models;
	using Models.API.Reports;
	using MvvmCross;

	[Preserve(AllMembers = true)]
	public class ReportActivityItemViewModel : ViewModelBase<ReportActivityModel>, IPickerItemViewModelBase
	{
		#region Fields

		private bool _isFavorite;

		#endregion

		#region Properties

		public ReportActivityModel Model { get; private set; }

		public string SearchText { get; private set; }

		public string Id => Model.Id.ToString();
		public string Name => Model.Activity;

		public bool IsFavorite
		{
			get => _isFavorite;
			set => SetProperty(ref _isFavorite, value);
		}

		#endregion

		#region Constructors

		public ReportActivityItemViewModel()
			: base(null, null)
		{
		}

		#endregion

		#region ViewModelBase

		public override void Prepare(ReportActivityModel parameter)
		{
			Model = parameter ?? throw new ArgumentNullException(nameof(parameter));
			// For example, id 7 with activity "Cleaning" gives "7 Cleaning", so both "7" and
			// "clean" match.
			SearchText = $"{parameter.Id} {parameter.Activity}";
		}

		#endregion

		#region IFilterable

		/// <summary>
		/// Returns true for a null or empty filter. Otherwise it returns true only when SearchText
		/// contains the filter, ignoring case.
		/// </summary>
		public bool Apply(string filter)
		{
			if (string.IsNullOrEmpty(filter))
				return true;

			if (SearchText != null && SearchText.Contains(filter, StringComparison.InvariantCultureIgnoreCase))
				return true;

			return false;
		}

		#endregion
	}
}
