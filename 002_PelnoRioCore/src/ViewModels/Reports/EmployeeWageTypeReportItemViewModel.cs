/*
 * Edits the hours of one wage-type row of a report. Text typed into ValueStr is parsed into the
 * model's Std, and each changed, non-empty entry is passed to SaveCommand. The owner must assign
 * SaveCommand before the first edit. Prepare and SetNewModel write the backing field directly, so
 * loading a model never triggers a save. SetNewModel then raises change notifications so the view
 * rereads the row.
 */
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Localization;
using PelnoRio.Core.Models.Reports;
using System;
using System.Windows.Input;

namespace PelnoRio.Core.ViewModels.Reports
{
    public class EmployeeWageTypeReportItemViewModel : ViewModelBase<EmployeeWageTypeReportItemViewModel.InData>, IReportItemViewModel
    {
        public ICommand SaveCommand { get; set; }

        public ReportEmployeeDetailModel Model { get; private set; }
        public long Id => Model.Lsta;
        public string Text => Model.LstaBez;
        public string Unit => AppStrings.EmployeeWageTypeReportItemLabelHourUnit;
        public decimal Value => Model.Std;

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
                // SetProperty returns false when the text is unchanged, so retyping the same value
                // neither parses nor saves.
                if (!SetProperty(ref _valueStr, value)) return;

                // While the field is cleared, the model keeps its previous hours and nothing is
                // saved.
                if (string.IsNullOrEmpty(_valueStr)) return;

                // On a parse failure Std keeps its old value and only the error flag is raised.
                if (_valueStr.TryParse(out decimal parsed))
                {
                    Model.Std = parsed;
                    HasParsingError = false;
                }
                else
                {
                    HasParsingError = true;
                }

                // Runs after both successful and failed parses, passing this row to the owner.
                SaveCommand.Execute(this);
            }
        }

        public EmployeeWageTypeReportItemViewModel() : base(null, null)
        {
            // Shows zero hours until Prepare supplies a model.
            _valueStr = decimal.Zero.ToShorterHumanizedString();
        }

        public override void Prepare(InData parameter)
        {
            if (parameter == null) throw new ArgumentNullException(nameof(parameter));

            Model = parameter.Model;

            // Assigned to the field rather than the property so loading does not run the
            // parse-and-save path.
            _valueStr = Value.ToShorterHumanizedString();
        }

        public void SetNewModel(InData parameter)
        {
            Prepare(parameter);

            RaisePropertiesChanged(
                nameof(Value),
                nameof(ValueStr)
            );
        }

        [MvvmCross.Preserve(AllMembers = true)]
        public class InData
        {
            public ReportEmployeeDetailModel Model { get; }

            /// <summary>
            /// Rejects null so every prepared row has a model to read and write.
            /// </summary>
            public InData(ReportEmployeeDetailModel data)
            {
                Model = data ?? throw new ArgumentNullException(nameof(data));
            }
        }
    }
}
