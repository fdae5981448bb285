/*
 * Wraps one ProjectModel as a single-pick row with a favorite flag. Prepare must run first, to set
 * Model and build SearchText from the order number and description. Id formats OrderNo on each
 * read, and Name returns the description, so both need Model to be set.
 */
namespace PelnoRio.Core.ViewModels.Pickers
{
	using System;
	using Helpers;
	using Models;
	using Models.API.Projects;
	using MvvmCross;

	[Preserve(AllMembers = true)]
	public class ProjectItemViewModel : ViewModelBase<ProjectModel>, IPickerItemViewModelBase
	{
		#region Fields

		private bool _isFavorite;

		#endregion

		#region Properties

		public ProjectModel Model { get; private set; }

		public string SearchText { get; private set; }

		public string Id => Model.OrderNo.ToString();
		public string Name => Model.Description;

		public bool IsFavorite
		{
			get => _isFavorite;
			set => SetProperty(ref _isFavorite, value);
		}

		#endregion

		#region Constructors

		public ProjectItemViewModel()
			: base(null, null)
		{
		}

		#endregion

		#region ViewModelBase

		public override void Prepare(ProjectModel parameter)
		{
			Model = parameter ?? throw new ArgumentNullException(nameof(parameter));
			// For example, order 1005 described as "Hall roof" gives "1005 Hall roof", so a search
			// for "100" or "roof" finds it.
			SearchText = $"{parameter.OrderNo} {parameter.Description}";
		}

		#endregion

		#region IFilterable

		/// <summary>
		/// Null or empty filters let every row through. Any other filter is a substring check that
		/// ignores case, and it fails while SearchText is still null.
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
