using MvvmCross;

namespace PelnoRio.Core.Models.Reports
{
    /// <summary>
    /// Status of a report; stored as int in SERVICE.STATUS.
    /// </summary>
    [Preserve(AllMembers = true)]
    public enum ReportStatus
    {
        Done = 0,
        Planned = 1,
        InWork = 2,
        NotPerformed = 3
    }
}
