/*
 * A list of machine item view models, copied from the given sequence, with a flag fixed at
 * construction that says whether the list can be shown grouped.
 */
using System.Collections.Generic;

namespace PelnoRio.Core.ViewModels.Machines
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class MachinesViewModelList : List<MachineItemViewModel>
    {
        public bool IsGroupable { get; }

        public MachinesViewModelList(IEnumerable<MachineItemViewModel> collection, bool isGroupable)
            : base(collection)
        {
            IsGroupable = isGroupable;
        }
    }
}
