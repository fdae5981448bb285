/*
 * Wraps one FunctionModel as a picker row that can be ticked for multi-selection and marked as a
 * favorite. Prepare must run before anything else, because it sets Model and builds SearchText,
 * which Apply matches against. Id, Name and Unit read straight from Model, so reading them before
 * Prepare dereferences a null Model.
 */
namespace PelnoRio.Core.ViewModels.Pickers
{
	using System;
	using Helpers;
	using Models;
	using Models.API.Professions;
	using MvvmCross;

	[Preserve(AllMembers = true)]
	public class FunctionItemViewModel : ViewModelBase<FunctionModel>, IMultiPickerItemViewModelBase
	{
		#region Fields

		private bool _isFavorite;
		private bool _isSelected;

		#endregion

		#region Properties

		public FunctionModel Model { get; private set; }

		public string SearchText { get; private set; }

		public string Id => Model.Nr;
		public string Name => Model.Bez;
		public string Unit => Model.Eh;

		public bool IsFavorite
		{
			get => _isFavorite;
			set => SetProperty(ref _isFavorite, value);
		}

		public bool IsSelected
		{
			get => _isSelected;
			set => SetProperty(ref _isSelected, value);
		}

		#endregion

		#region Constructors

		public FunctionItemViewModel()
			: base(null, null)
		{
		}

		#endregion

		#region ViewModelBase

		public override void Prepare(FunctionModel parameter)
		{
			Model = parameter ?? throw new ArgumentNullException(nameof(parameter));
			// Joins number, name and unit with spaces so a single filter can hit any of them. For
			// example, "12 Drilling h" matches "drill" and also "12".
			SearchText = $"{parameter.Nr} {parameter.Bez} {parameter.Eh}";
		}

		#endregion

		#region IFilterable

		/// <summary>
		/// A null or empty filter keeps every row. Otherwise the test is a case-insensitive
		/// substring search; a row whose Prepare never ran has a null SearchText and is rejected.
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
