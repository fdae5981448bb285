/*
 * Turns a bound wage-type name into a FormattedString for a label: a non-empty string is shown as
 * is, and anything else shows a localized placeholder in a lighter text color. A space and a small
 * accent-colored glyph always follow, giving three spans in total.
 */
using System;
using System.Globalization;
using MvvmCross;
using MvvmCross.Forms.Core;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Localization;
using Xamarin.Forms;

namespace PelnoRio.UI.Pages.Reports
{
    [Preserve(AllMembers = true)]
    public class TimeReportingWageTypeConverter : IValueConverter
    {

        private readonly LocalizedResources _resources;

        public TimeReportingWageTypeConverter()
        {
            // Resolving from the MvvmCross container at construction requires the container to be
            // ready before the page's XAML loads.
            _resources = new LocalizedResources(Mvx.IoCProvider.Resolve<ILocaleAdapter>());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FormattedString formattedString = new FormattedString();

            // Null, empty and non-string values get the placeholder. A whitespace-only string
            // passes this test and is shown as blank text.
            if (value is string s && !string.IsNullOrEmpty(s))
            {
                formattedString.Spans.Add(new Span { Text = s});
            }
            else
            {
                formattedString.Spans.Add(new Span
                {
                    Text = _resources["TimeReportingPagePlaceholderChooseWageType"],
                    TextColor = (Color)Application.Current.Resources["ColorTextPrimaryLight"]
                });
            }
            formattedString.Spans.Add(new Span { Text = " " });
            formattedString.Spans.Add(new Span
            {
                Text = "\uf150",
                FontSize = 10,
                FontFamily = (string)(OnPlatform<string>)Application.Current.Resources["fontAwesome5"],
                TextColor = (Color)Application.Current.Resources["ColorAccent"],
            });
            return formattedString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Writing back is unsupported, so bindings must stay one-way.
            throw new NotSupportedException();
        }
    }
}
