/*
 * Picks one of four cell styles for a data grid whose items are DataRowViews. A bool in the row's
 * second column marks sum rows, and an unnamed column counts as the title column.
 */
using MvvmCross;
using MvvmCross.Forms.Core;
using System.Data;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms;

namespace PelnoRio.UI.Pages.Reports
{
    [Preserve(AllMembers = true)]
    internal class WorkingHoursReportCellContentSelector : DataGridStyleSelector
    {

        public DataGridStyle SumTitleCellTemplate { get; set; }
        public DataGridStyle SumValueCellTemplate { get; set; }
        public DataGridStyle TitleCellTemplate { get; set; }
        public DataGridStyle ValueCellTemplate { get; set; }

        public override DataGridStyle SelectStyle(object item, BindableObject container)
        {
            if (item is DataGridCellInfo cellInfo && cellInfo.Item is DataRowView row)
            {
                // Only a boxed true counts as a sum row. DBNull, false or other types fall to the
                // regular styles, and a row with fewer than two columns throws.
                bool isSumCell = row.Row.ItemArray[1] is bool b && b;
                if (isSumCell)
                {
                    // A null or empty column Name marks the title column. Styles not set from XAML
                    // return null.
                    return string.IsNullOrEmpty(cellInfo.Column.Name) ? SumTitleCellTemplate : SumValueCellTemplate;
                }
                else
                {
                    return !string.IsNullOrEmpty(cellInfo.Column.Name) ? ValueCellTemplate : TitleCellTemplate;
                }
            }
            // Cells not backed by a DataRowView use the base selection.
            return base.SelectStyle(item, container);
        }
    }
}
