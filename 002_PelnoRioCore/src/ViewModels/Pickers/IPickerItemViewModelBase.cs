using MvvmCross;

namespace PelnoRio.Core.ViewModels.Pickers
{
    /// <summary>
    /// A row of a picker list: code, name and favourite mark, filterable by search text.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IPickerItemViewModelBase : IFilterable
    {
        string Id { get; }
        string Name { get; }

        bool IsFavorite { get; set; }
    }
}
