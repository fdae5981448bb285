/*
 * Represents one employee row in a report editor and exposes the hours value both as a decimal and
 * as editable text. Prepare, or SetNewModel when refreshing, copies the detail model, employee,
 * editor mode and time-reporting data from InData. The editor mode then decides where Value comes
 * from and whether typing into ValueStr is accepted. Accepted text is parsed into the detail
 * model's Std field, and SaveCommand, which the owner must assign, runs after every accepted
 * change.
 */
using MvvmCross;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models.API.Employees;
using PelnoRio.Core.Models.Reports;
using System;
using System.Windows.Input;

namespace PelnoRio.Core.ViewModels.Reports
{
    [Preserve(AllMembers = true)]
    public class EmployeeProfessionReportItemViewModel : ViewModelBase<EmployeeProfessionReportItemViewModel.InData>, IReportItemViewModel
    {
        //--------------------------------------------------------------------
        #region Constructors

        public EmployeeProfessionReportItemViewModel() : base(null, null)
        {
            // Gives the text a formatted zero before Prepare runs, so a binding never sees null.
            _valueStr = 0m.ToShorterHumanizedString();
        }

        public override void Prepare(InData parameter)
        {
            if (parameter is null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            Model = parameter.Model;
            Employee = parameter.EmployeeModel;
            EditorMode = parameter.EditorMode;
            HasTimeReportingRecords = parameter.HasTimeReportingRecords;
            TimeReportingWorkingDuration = parameter.TimeReportingWorkingDuration;
            
            // Writing the backing field instead of ValueStr skips the setter, so preparing an item
            // neither parses text nor runs SaveCommand. It also raises no notification, which is
            // why SetNewModel raises it afterwards.
            _valueStr = Value.ToShorterHumanizedString();
        }

        /// <summary>
        /// Refreshes an existing row with new data. Value and ValueStr are raised here because
        /// Prepare changes them without notifying.
        /// </summary>
        public void SetNewModel(InData parameter)
        {
            Prepare(parameter);
            RaisePropertiesChanged(nameof(Value), nameof(ValueStr));
        }
        #endregion
        //--------------------------------------------------------------------

        //--------------------------------------------------------------------
        #region Commands

        public ICommand SaveCommand { get; set; }

        #endregion
        //--------------------------------------------------------------------

        //--------------------------------------------------------------------
        #region Properties

        public ReportEmployeeDetailModel Model { get; private set; }

        public EmployeeModel Employee { get; private set; }

        private decimal? TimeReportingWorkingDuration
        {
            get => _timeReportingWorkingDuration;
            set
            {
                // A change to the duration, the editor mode or the record flag can change
                // IsDirectEditAllowed, so each of those setters raises it.
                if (SetProperty(ref _timeReportingWorkingDuration, value))
                {
                    RaisePropertiesChanged(nameof(IsDirectEditAllowed));
                }
            }
        }

        public long Id => Model.LstaPers;
        public string Text => Model.BezFunk;
        public string Unit => Model.Me;
        public string AnsFunk => Model.AnsFunk.ToShorterHumanizedString();
        /// <summary>
        /// In ConstructionTime mode a missing duration shows as 0. In ConstructionTimeDirect mode
        /// the recorded duration is used only when it is positive. For example, Std 8 with a
        /// duration of 6.5 gives 6.5, while a duration of null or 0 falls back to 8.
        /// </summary>
        public decimal Value =>
            EditorMode switch
            {
                ReportEditorMode.Default               => Model.Std,
                ReportEditorMode.ConstructionTime      => TimeReportingWorkingDuration ?? 0m,
                ReportEditorMode.ConstructionTimeDirect => TimeReportingWorkingDuration is null || TimeReportingWorkingDuration.Value <= 0m ? Model.Std : TimeReportingWorkingDuration.Value,
                _                                      => throw new NotSupportedException()
            };

        public bool HasParsingError
        {
            get => _hasParsingError;
            private set => SetProperty(ref _hasParsingError, value);
        }

        public string ValueStr
        {
            get => _valueStr;
            set
            {
                // Edits are dropped silently when the mode forbids direct entry, and the stored
                // text stays as it was.
                if (!IsDirectEditAllowed)
                {
                    return;
                }

                // Assigning the same text again stops here, so SaveCommand runs only on a real
                // change.
                if (!SetProperty(ref _valueStr, value))
                {
                    return;
                }

                // Cleared text is stored but neither parsed nor saved, so Std keeps its last
                // value.
                if (string.IsNullOrEmpty(_valueStr))
                {
                    return;
                }

                // On success the parsed number replaces Std on the detail model passed in through
                // InData. On failure Std is left as it is and only the error flag is set.
                if (DecimalExtensions.TryParse(_valueStr, out var parsedValue))
                {
                    Model.Std = parsedValue;
                    HasParsingError = false;
                }
                else
                {
                    HasParsingError = true;
                }

                // Runs after both outcomes, including a parse error. SaveCommand must be assigned
                // by then, or the call throws.
                SaveCommand.Execute(this);
            }
        }

        public ReportEditorMode EditorMode
        {
            get => _editorMode;
            private set
            {
                if (SetProperty(ref _editorMode, value))
                {
                    RaisePropertiesChanged(nameof(IsDirectEditAllowed));
                }
            }
        }

        private bool HasTimeReportingRecords
        {
            get => _hasTimeReportingRecords;
            set
            {
                if (SetProperty(ref _hasTimeReportingRecords, value))
                {
                    RaisePropertiesChanged(nameof(IsDirectEditAllowed));
                }
            }
        }

        /// <summary>
        /// Default mode always allows typing and ConstructionTime never does.
        /// ConstructionTimeDirect allows it only while there are no time-reporting records. Any
        /// other mode value throws, as it does in Value.
        /// </summary>
        public bool IsDirectEditAllowed =>
            EditorMode switch
            {
                ReportEditorMode.Default               => true,
                ReportEditorMode.ConstructionTime      => false,
                ReportEditorMode.ConstructionTimeDirect => !HasTimeReportingRecords,
                _                                      => throw new NotSupportedException()
            };

        #endregion
        //--------------------------------------------------------------------

        //--------------------------------------------------------------------
        #region Fields

        private decimal? _timeReportingWorkingDuration;

        private bool _hasParsingError;

        private string _valueStr;
        private ReportEditorMode _editorMode;
        private bool _hasTimeReportingRecords;

        #endregion
        //--------------------------------------------------------------------


        //--------------------------------------------------------------------
        #region InData

        [Preserve(AllMembers = true)]
        public class InData
        {
            /// <summary>
            /// The detail and employee models are required. The duration is optional and is only
            /// read in the two construction-time modes.
            /// </summary>
            public InData(
                ReportEmployeeDetailModel data,
                EmployeeModel employeeModel,
                ReportEditorMode editorMode,
                bool hasTimeReportingRecords,
                decimal? timeReportingWorkingDuration = null
            )
            {
                Model = data ?? throw new ArgumentNullException(nameof(data));
                EmployeeModel = employeeModel ?? throw new ArgumentNullException(nameof(employeeModel));
                EditorMode = editorMode;
                HasTimeReportingRecords = hasTimeReportingRecords;
                TimeReportingWorkingDuration = timeReportingWorkingDuration;
            }

            public ReportEmployeeDetailModel Model { get; }
            public EmployeeModel EmployeeModel { get; }
            public ReportEditorMode EditorMode { get; }
            public bool HasTimeReportingRecords { get; }
            public decimal? TimeReportingWorkingDuration { get; }
        }
        #endregion
        //--------------------------------------------------------------------
    }
}
