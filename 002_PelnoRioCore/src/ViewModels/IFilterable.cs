using MvvmCross;

namespace PelnoRio.Core.ViewModels
{
    /// <summary>
    /// A list item that can tell whether it matches a search text.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IFilterable
    {
        bool Apply(string filter);
    }
}
