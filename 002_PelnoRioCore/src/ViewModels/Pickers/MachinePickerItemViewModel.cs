/*
 * Wraps one MachineModel as a single-pick row with a favorite flag. Prepare must run first: it
 * stores Model and builds SearchText from the machine number and text. Id turns the number into a
 * string on each read, and both Id and Name need Model to be set.
 */
namespace PelnoRio.Core.ViewModels.Pickers
{
	using System;
	using Helpers;
	using Models;
	using Models.API.Machines;
	using MvvmCross;

	[Preserve(AllMembers = true)]
	public class MachinePickerItemViewModel : ViewModelBase<MachineModel>, IPickerItemViewModelBase
	{
		#region Fields

		private bool _isFavorite;

		#endregion

		#region Properties

		public MachineModel Model { get; private set; }

		public string SearchText { get; private set; }

		public string Id => Model.Inr.ToString();
		public string Name => Model.Text;

		public bool IsFavorite
		{
			get => _isFavorite;
			set => SetProperty(ref _isFavorite, value);
		}

		#endregion

		#region Constructors

		public MachinePickerItemViewModel()
			: base(null, null)
		{
		}

		#endregion

		#region ViewModelBase

		public override void Prepare(MachineModel parameter)
		{
			Model = parameter ?? throw new ArgumentNullException(nameof(parameter));
			// Number and text are joined with a space. For example, number 42 with text "Crane"
			// gives "42 Crane", which matches "42" or "cra".
			SearchText = $"{parameter.Inr} {parameter.Text}";
		}

		#endregion

		#region IFilterable

		/// <summary>
		/// An empty or null filter keeps the row; otherwise the filter must appear in SearchText,
		/// ignoring case.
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
