using MvvmCross;

namespace PelnoRio.Core.ViewModels.Reports
{
    /// <summary>
    /// Which reports the list shows.
    /// </summary>
    [Preserve(AllMembers = true)]
    public enum ReportsListMode
    {
        Default,
        Active,
        NonActive
    }
}
