/*
 * Turns a bound time value into a FormattedString for a label: a TimeSpan is shown as hours and
 * minutes, and any other value shows a localized placeholder in a lighter text color. Either way,
 * a space and a small accent-colored glyph are appended, so the label always has three spans.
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
    public class TimeReportingTimeConverter : IValueConverter
    {

        private readonly LocalizedResources _resources;

        public TimeReportingTimeConverter()
        {
            // The locale adapter comes from the MvvmCross IoC container when the converter is
            // constructed, so the container must be set up before XAML creates this converter.
            _resources = new LocalizedResources(Mvx.IoCProvider.Resolve<ILocaleAdapter>());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FormattedString formattedString = new FormattedString();
            if (value is TimeSpan time)
            {
                // The hh\:mm format pads to two digits and drops days and seconds, so 1 day 2 h 5
                // min 30 s gives "02:05".
                formattedString.Spans.Add(new Span {Text = time.ToString(@"hh\:mm")});
            }
            else
            {
                // Null and non-TimeSpan values land here.
                formattedString.Spans.Add(new Span
                {
                    Text = _resources["TimeReportingPagePlaceholderChooseTime"],
                    TextColor = (Color) Application.Current.Resources["ColorTextPrimaryLight"]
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
            // Only one-way bindings can use this converter.
            throw new NotSupportedException();
        }
    }
}
