/*
 * Chooses the list item template from the report item's view model type, so profession and wage
 * type rows can share one list while other item types, or null, throw.
 */
using System;
using PelnoRio.Core.ViewModels.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PelnoRio.UI.Pages.Reports
{
    /// <summary>
    /// Selects data template depending on bound item
    /// </summary>
    [Preserve(AllMembers = true)]
    public class EmployeeReportItemDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Returned for EmployeeProfessionReportItemViewModel items; it stays null unless assigned.
        /// </summary>
        public DataTemplate Profession { get; set; }

        public DataTemplate WageType { get; set; }

        /// <summary>
        /// Selects the template.
        /// </summary>
        /// <returns>The template.</returns>
        /// <param name="item">Item.</param>
        /// <param name="container">Container.</param>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) {
            switch (item) {
            case EmployeeProfessionReportItemViewModel profession:
                return Profession;

            case EmployeeWageTypeReportItemViewModel wageType:
                return WageType;

            // Null matches no case, so it also lands here, with an empty type name in the message.
            default:
                throw new NotSupportedException($"Type {item?.GetType()} is not supported");
            }
        }
    }
}
