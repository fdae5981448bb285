using MvvmCross;

namespace PelnoRio.Core.Models.Reports
{
    /// <summary>
    /// How working time of a report is entered.
    /// </summary>
    [Preserve(AllMembers = true)]
    public enum ReportEditorMode
    {
        Default,
        ConstructionTime,
        ConstructionTimeDirect
    }
}
