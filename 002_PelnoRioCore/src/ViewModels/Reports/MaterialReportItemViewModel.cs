/*
 * Edits the quantity of one material row of a report. It mirrors the wage-type row: typed text in
 * ValueStr is parsed into the model's Menge, and each changed, non-empty entry is handed to
 * SaveCommand, which the owner must assign first. Prepare writes the backing field directly, so
 * loading does not save.
 */
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.API.Employees;
using PelnoRio.Core.Models.Reports;
using System;
using System.Windows.Input;

namespace PelnoRio.Core.ViewModels.Reports
{
	[MvvmCross.Preserve(AllMembers = true)]
	public class MaterialReportItemViewModel : ViewModelBase<ReportMaterialDetailModel>
	{
		public ICommand SaveCommand { get; set; }

		public ReportMaterialDetailModel Model { get; private set; }
		public string InvNo => Model.Inr;
		public string Text => Model.Bez;
		public string Unit => Model.Me;
		public string AnsFunk => Model.Me;
		public decimal Value => Model.Menge;
		/// <summary>
		/// Price formatted for display only; editing never changes it.
		/// </summary>
		public string Preis => Model.Preis.ToShorterHumanizedString();

		private bool _hasParsingError;
		public bool HasParsingError
		{
			get => _hasParsingError;
			private set => SetProperty(ref _hasParsingError, value);
		}

		private string _valueStr;
		public string ValueStr
		{
			get => _valueStr;
			set
			{
				// An unchanged value returns early, so nothing is saved twice.
				if (!SetProperty(ref _valueStr, value)) return;

				if (string.IsNullOrEmpty(_valueStr)) return;

				// A failed parse leaves Menge untouched and sets the error flag, but the save
				// command still runs.
				if (_valueStr.TryParse(out decimal parsed))
				{
					Model.Menge = parsed;
					HasParsingError = false;
				}
				else
				{
					HasParsingError = true;
				}

				SaveCommand.Execute(this);
			}
		}

		public MaterialReportItemViewModel() : base(null, null)
		{
			_valueStr = decimal.Zero.ToShorterHumanizedString();
		}

		public override void Prepare(ReportMaterialDetailModel parameter)
		{
			Model = parameter ?? throw new ArgumentNullException(nameof(parameter));

			// Bypasses the ValueStr setter so preparing a row does not trigger a save.
			_valueStr = Model.Menge.ToShorterHumanizedString();
		}
	}
}
