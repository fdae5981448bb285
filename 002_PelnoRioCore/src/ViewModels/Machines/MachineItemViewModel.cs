/*
 * Represents one machine in a filterable, grouped list. Prepare keeps the model, builds the
 * searchable "Inr - Text" string and fills five group keys from Level1 to Level5. Apply decides
 * whether the row matches a search filter.
 */
using System;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.API.Machines;

namespace PelnoRio.Core.ViewModels.Machines
{
    /// <summary>
    /// MachineItemViewModel.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class MachineItemViewModel : ViewModelBase<MachineModel>, IFilterable
    {
        public MachineModel Model { get; private set; }
        public string AllText { get; private set; }
        public string Inr => Model.Inr;
        public string Text => Model.Text;
        public string GroupKeyFirst { get; private set; }
        public string GroupKeySecond { get; private set; }
        public string GroupKeyThird { get; private set; }
        public string GroupKeyFourth { get; private set; }
        public string GroupKeyFifth { get; private set; }

        #region ViewModelBase`1 overrides

        public MachineItemViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter)
            : base(localeAdapter, deviceInfoAdapter)
        { }

        public override void Prepare(MachineModel parameter)
        {
            Model = parameter ?? throw new ArgumentNullException(nameof(parameter));
            // For Inr "4711" and Text "Drill" this gives "4711 - Drill", the only text that Apply
            // searches.
            AllText = $"{Inr} - {Text}";
            // Missing levels become "#", so machines without a level value still get a non-empty
            // group key and fall into one shared "#" group.
            var no_level = "#";
            GroupKeyFirst = string.IsNullOrEmpty(parameter.Level1) ? no_level : parameter.Level1;
            GroupKeySecond = string.IsNullOrEmpty(parameter.Level2) ? no_level : parameter.Level2;
            GroupKeyThird = string.IsNullOrEmpty(parameter.Level3) ? no_level : parameter.Level3;
            GroupKeyFourth = string.IsNullOrEmpty(parameter.Level4) ? no_level : parameter.Level4;
            GroupKeyFifth = string.IsNullOrEmpty(parameter.Level5) ? no_level : parameter.Level5;
        }
        #endregion



        public bool Apply(string filter)
        {
            // A null or empty filter matches every row. Otherwise the match is a case-insensitive
            // substring test, so "drill" and "4711" both match the example above.
            if (string.IsNullOrEmpty(filter))
                return true;

            if (AllText != null && AllText.Contains(filter, StringComparison.InvariantCultureIgnoreCase))
                return true;
            return false;
        }
    }
}
