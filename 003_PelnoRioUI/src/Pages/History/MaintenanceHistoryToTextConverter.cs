/*
 * Builds the styled text for one maintenance history entry from a MaintenanceHistoryItemViewModel,
 * for one-way binding. The result is a FormattedString whose spans are added in a fixed order:
 * date and activity, then km, hours and interval when present, each in the ColorPrimary resource,
 * and finally the free text on its own line in ColorTextPrimary. Any other input, or a view model
 * whose Model is null, yields null.
 */
using PelnoRio.Core.ViewModels.History;
using MvvmCross;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelnoRio.UI.Pages.History
{
    [Preserve(AllMembers = true)]
    public class MaintenanceHistoryToTextConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or any other type fails this pattern match and falls through to the
            // final null return.
            if (value is MaintenanceHistoryItemViewModel viewModel)
            {
                var model = viewModel.Model;
                if (model != null)
                {
                    var result = new FormattedString();

                    // The dots in dd.MM.yyyy are literal, so a date prints like 05.03.2021
                    // whatever the culture; the culture argument is never used.
                    result.Spans.Add(
                        new Span
                        {
                            ForegroundColor = (Color) Application.Current.Resources["ColorPrimary"],
                            Text = $"{model.Date:dd.MM.yyyy} {model.Activity}"
                        });

                    // Zero or negative readings are left out; each optional span starts with a
                    // space so it follows the previous one, e.g. Km 1500 appends " <label>: 1500"
                    // with the label looked up in the view model's Resources.
                    if (model.Km > 0)
                    {
                        result.Spans.Add(
                            new Span
                            {
                                ForegroundColor = (Color) Application.Current.Resources["ColorPrimary"],
                                Text = $" {viewModel.Resources["MaintenanceHistoryViewLabelKm"]}: {model.Km}"
                            });
                    }

                    if (model.Hours > 0)
                    {
                        result.Spans.Add(
                            new Span
                            {
                                ForegroundColor = (Color) Application.Current.Resources["ColorPrimary"],
                                Text = $" {viewModel.Resources["MaintenanceHistoryViewLabelHours"]}: {model.Hours}"
                            });
                    }

                    // A null or empty interval adds no span.
                    if (!string.IsNullOrEmpty(model.Interval))
                    {
                        result.Spans.Add(
                            new Span
                            {
                                ForegroundColor = (Color) Application.Current.Resources["ColorPrimary"],
                                Text = $" {model.Interval}"
                            });
                    }

                    // The free text begins with a newline so it sits below the header line.
                    if (!string.IsNullOrEmpty(model.Text))
                    {
                        result.Spans.Add(
                            new Span
                            {
                                ForegroundColor = (Color) Application.Current.Resources["ColorTextPrimary"],
                                Text = $"{Environment.NewLine}{model.Text}"
                            });
                    }

                    return result;
                }
            }

            return null;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Nothing converts back, so the binding only works one way.
            return null;
        }
    }
}
