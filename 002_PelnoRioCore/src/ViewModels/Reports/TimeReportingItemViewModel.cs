/*
 * Presents one time-reporting entry for display and validation. Prepare copies the entry's times
 * and its foreign flag from the model, then recomputes the duration text, the wage type text, the
 * completion and error flags and the pause flag. The list view model assigns OverlappingItem, and
 * that re-evaluates the error flag. NotifyModelChanged re-runs Prepare after the model has been
 * edited elsewhere. GetDisplayedError turns the failing checks into a message that is split across
 * lines.
 */
using System;
using System.Text;

using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models.Reports;

namespace PelnoRio.Core.ViewModels.Reports
{
    [global::MvvmCross.Preserve(AllMembers = true)]
    public class TimeReportingItemViewModel : ViewModelBase<TimeReportingItemViewModel.InData>
    {
        [global::MvvmCross.Preserve(AllMembers = true)]
        public class InData
        {
            public TimeReportingModel Model { get; }
            public bool IsForeign { get; }

            public InData(TimeReportingModel model, bool isForeign = false)
            {
                // A null model is rejected here, so Prepare and the Invalidate methods can use
                // Model without null checks.
                Model = model ?? throw new ArgumentNullException(nameof(model));
                IsForeign = isForeign;
            }
        }

        TimeSpan? _from;
        TimeSpan? _to;
        string _wageTypeStr;
        string _durationStr;
        bool _hasError;
        bool _isCompleted;
        bool _isPause;
        bool _isForeign;

        /// <summary>
        /// Points to an earlier entry in the list whose time range overlaps this one; null means no
        /// overlap was found.
        /// </summary>
        TimeReportingItemViewModel _overlappingItem;

        public TimeReportingModel Model { get; private set; }

        public TimeSpan? From
        {
            get => _from;
            private set => SetProperty(ref _from, value);
        }

        public TimeSpan? To
        {
            get => _to;
            private set => SetProperty(ref _to, value);
        }

        public string WageTypeStr
        {
            get => _wageTypeStr;
            private set => SetProperty(ref _wageTypeStr, value);
        }

        public string DurationStr
        {
            get => _durationStr;
            private set => SetProperty(ref _durationStr, value);
        }

        public bool HasError
        {
            get => _hasError;
            private set => SetProperty(ref _hasError, value);
        }

        public bool IsCompleted
        {
            get => _isCompleted;
            private set => SetProperty(ref _isCompleted, value);
        }

        public bool IsPause
        {
            get => _isPause;
            private set => SetProperty(ref _isPause, value);
        }

        public bool IsForeign
        {
            get => _isForeign;
            private set => SetProperty(ref _isForeign, value);
        }

        public TimeReportingItemViewModel OverlappingItem
        {
            get => _overlappingItem;
            set
            {
                // SetProperty reports whether the reference actually changed, so HasError is
                // recomputed only on a real change.
                if (SetProperty(ref _overlappingItem, value))
                {
                    InvalidateError();
                }
            }
        }
        #region Constructors

        public TimeReportingItemViewModel(ILocaleAdapter localeAdapter)
            : base(localeAdapter, (IDeviceInfoAdapter)null)
        {
        }

        #endregion

        public override void Prepare(InData parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            Model = parameter.Model;
            IsForeign = parameter.IsForeign;

            // From and To must be assigned before InvalidateDuration, which compares them.
            From = Model.From;
            To = Model.To;

            InvalidateDuration();
            InvalidateWageTypeStr();
            // Runs after any existing OverlappingItem, so a re-prepare keeps a known overlap
            // reflected in HasError.
            InvalidateError();
            InvalidateIsPause();
        }

        public void NotifyModelChanged()
        {
            // Rebuilds every derived property from the same model and keeps the foreign flag and
            // OverlappingItem.
            Prepare(new InData(Model, IsForeign));
        }

        public string GetDisplayedError()
        {
            if (!HasError)
            {
                return string.Empty;
            }

            var rvalue = new StringBuilder();

            // Puts a newline before each message except the first, so two failures give "A",
            // newline, "B", with no trailing newline.
            void _AddToRvalue(string str)
            {
                if (rvalue.Length > 0)
                {
                    rvalue.Append(Environment.NewLine);
                }

                rvalue.Append(str);
            }

            if (!From.HasValue)
            {
                _AddToRvalue(Resources["TimeReportingPageeDialogEntryErrorFromNotSet"]);
            }

            if (!To.HasValue)
            {
                _AddToRvalue(Resources["TimeReportingPageeDialogEntryErrorToNotSet"]);
            }

            if (string.IsNullOrEmpty(WageTypeStr))
            {
                _AddToRvalue(Resources["TimeReportingPageeDialogEntryErrorWageTypeNotSet"]);
            }

            // Equal times also count as invalid, so 08:00 to 08:00 reports this message.
            if (To.HasValue && From.HasValue && To.Value <= From.Value)
            {
                _AddToRvalue(Resources["TimeReportingPageeDialogEntryErrorToFromInvalid"]);
            }

            if (OverlappingItem != null)
            {
                // The text depends on whether the entry this one collides with is foreign.
                _AddToRvalue(OverlappingItem.IsForeign
                    ? Resources["TimeReportingPageeDialogEntryErrorOverlappingOther"]
                    : Resources["TimeReportingPageeDialogEntryErrorOverlapping"]);
            }

            return rvalue.ToString();
        }

        void InvalidateDuration()
        {
            // The lifted comparison on nullable TimeSpan is false when either side is null, so a
            // missing or inverted range gives empty text; for example, 09:00 to 08:00 shows
            // nothing.
            DurationStr = To > From
                ? Model.GetDisplayedDuration().ToShorterHumanizedString()
                : string.Empty;
        }

        void InvalidateWageTypeStr()
        {
            // A wage type of 0 means not chosen and becomes empty text, which GetDisplayedError
            // reports as missing.
            WageTypeStr = Model.WageType != 0
                ? Model.WageType.ToString()
                : string.Empty;
        }

        void InvalidateError()
        {
            IsCompleted = Model.IsCompleted();
            // An entry is in error when it overlaps another entry or when its model is not
            // complete.
            HasError = OverlappingItem != null || !IsCompleted;
        }

        void InvalidateIsPause()
        {
            IsPause = Model.IsPause();
        }
    }
}
