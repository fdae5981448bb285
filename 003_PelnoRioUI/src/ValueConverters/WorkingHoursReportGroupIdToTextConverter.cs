/*
 * Turns a report group id into a localized heading. The id comes from the value's string form,
 * which is parsed as an int and cast to ReportEmployeeDetailDataType. Three members map to
 * resource keys, which are read from a LocalizedResources instance built at construction.
 */
using System;
using System.Globalization;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Localization;
using PelnoRio.Core.Models.Reports;
using Xamarin.Forms;

namespace PelnoRio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class WorkingHoursReportGroupIdToTextConverter : IValueConverter
    {
        public WorkingHoursReportGroupIdToTextConverter()
        {
            // Resolution runs in the constructor, so the IoC container must already hold an
            // ILocaleAdapter when XAML creates this converter.
            Resources = new LocalizedResources(Mvx.IoCProvider.Resolve<ILocaleAdapter>());
        }

        private LocalizedResources Resources { get; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is null)
            {
                return string.Empty;
            }
            // Parsing the string form accepts both ints and numeric strings, such as 2 or "2". A
            // defined enum value's ToString gives its name, which fails to parse and yields empty
            // text.
            if (!int.TryParse(value.ToString(), out int groupId))
            {
                return string.Empty;
            }

            switch ((ReportEmployeeDetailDataType)groupId)
            {
                case ReportEmployeeDetailDataType.ProfessionData:
                    return Resources["WorkingHoursReportPageLabelProductiveHours"];

                case ReportEmployeeDetailDataType.Absences:
                    return Resources["WorkingHoursReportPageLabelAbsences"];

                case ReportEmployeeDetailDataType.Expenses:
                    return Resources["WorkingHoursReportPageLabelExpenses"];

                default:
                    // Any other parsed number throws rather than returning empty text, unlike null
                    // or unparsable input.
                    throw new NotSupportedException($"Type {groupId} is not supported");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
