using MvvmCross;

namespace PelnoRio.Core.ViewModels.Machines
{
    /// <summary>
    /// Look of a detail row.
    /// </summary>
    [Preserve(AllMembers = true)]
    public enum DetailItemViewModelType
    {
        Default,
        Primary
    }
}
