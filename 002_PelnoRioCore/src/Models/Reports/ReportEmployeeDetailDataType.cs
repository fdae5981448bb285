using MvvmCross;

namespace PelnoRio.Core.Models.Reports
{
    /// <summary>
    /// Kind of an employee's report line; the values travel as int.
    /// </summary>
    [Preserve(AllMembers = true)]
    public enum ReportEmployeeDetailDataType
    {
        ProfessionData = 0,
        Absences = 1,
        Expenses = 2
    }
}
