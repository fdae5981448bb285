/*
 * Holds one labelled detail line for a machine. Prepare copies the display type and key from an
 * InData and stores the value as text through ToString, so any object can be passed in. The
 * two-argument InData constructor uses DetailItemViewModelType.Default as the type.
 */
using System;
using MvvmCross;
using PelnoRio.Core.Adapters;

namespace PelnoRio.Core.ViewModels.Machines
{
    /// <summary>
    /// MachineDetailItemViewModel.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class MachineDetailItemViewModel : ViewModelBase<MachineDetailItemViewModel.InData>
    {
        public DetailItemViewModelType Type { get; private set; }
        public string Key { get; private set; }
        public string Value { get; private set; }

        #region ViewModelBase`1 overrides

        /// <summary>
        /// Passes null for both base arguments, so this item is built without the locale or device
        /// adapters that the other view models receive.
        /// </summary>
        public MachineDetailItemViewModel()
            : base(null, null)
        { }

        public override void Prepare(InData parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            Type = parameter.Type;
            Key = parameter.Key;
            // Value must be non-null here. A number such as 42 becomes the string "42".
            Value = parameter.Value.ToString();
        }

        #endregion

        [Preserve(AllMembers = true)]
        public class InData
        {
            public InData(string key, object value)
            {
                Type = DetailItemViewModelType.Default;
                Key = key;
                Value = value;
            }

            public InData(DetailItemViewModelType type, string key, object value)
            {
                Type = type;
                Key = key;
                Value = value;
            }

            public DetailItemViewModelType Type { get; }
            public string Key { get; }
            public object Value { get; }
        }
    }
}
