using MvvmCross;

namespace PelnoRio.Core.ViewModels.Pickers
{
    /// <summary>
    /// A picker row that can also be ticked, for lists where several rows are chosen at once.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IMultiPickerItemViewModelBase : IPickerItemViewModelBase
    {
        bool IsSelected { get; set; }
    }
}
