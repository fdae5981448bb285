/*
 * Groups grid rows by their third column's value, as text.
 */
using MvvmCross;
using MvvmCross.Forms.Core;
using System.Data;
using Telerik.XamarinForms.Common.Data;

namespace PelnoRio.UI.Pages.Reports
{
    [Preserve(AllMembers = true)]
    internal class WorkingHoursReportGroupKeyLookup : IKeyLookup
    {
        public object GetKey(object instance)
        {
            // A DBNull value groups under an empty string.
            return (instance as DataRowView).Row.ItemArray[2].ToString();
        }
    }
}
