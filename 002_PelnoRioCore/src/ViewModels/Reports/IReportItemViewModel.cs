using MvvmCross;
using PelnoRio.Core.Models.Reports;
using System.Windows.Input;

namespace PelnoRio.Core.ViewModels.Reports
{
    /// <summary>
    /// An hours line under an employee of a report, for a function or a wage type.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IReportItemViewModel
    {
        ICommand SaveCommand { get; set; }

        ReportEmployeeDetailModel Model { get; }
        long Id { get; }
        string Text { get; }
        string Unit { get; }
        decimal Value { get; }

        bool HasParsingError { get; }

        string ValueStr { get; set; }
    }
}
