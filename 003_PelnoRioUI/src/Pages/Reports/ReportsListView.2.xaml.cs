using System;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PelnoRio.UI.Pages.Reports {
    public partial class ReportsListView : ContentView {
        private object LoadDataTemplate() {
            var template = new ListViewTemplateCell();
            // Each cell gets its own name scope, as a XAML-loaded template would, so names inside
            // one row never clash with those in another row or in the page.
            NameScope.SetNameScope(template, new NameScope());

            // Only Phone and Tablet are set, so on other idioms (desktop, TV, watch) the
            // conversion to View yields the unset default and the cell has no view.
            var view = new OnIdiom<View>
            {
                Phone = new StackLayout
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(4, 8),
                    Children =
                    {
                        new Label { Style = StaticResource<Style>("SelectedIdicatorLabelStyle") },

                        new StackLayout
                        {
                            Spacing = 4,
                            Orientation = StackOrientation.Vertical,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Children =
                            {
                                new StackLayout
                                {
                                    // The double converts implicitly to a uniform Thickness of 0
                                    // on all sides.
                                    Padding = 0,
                                    Spacing = 4,
                                    Orientation = StackOrientation.Horizontal,
                                    Children =
                                    {
                                        new Label { Style = StaticResource<Style>("TransmittedIdicatorLabelStyle") },

                                        WithTextBinding(new Label
                                        {
                                            WidthRequest = 90,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            TextColor = StaticResource<Color>("ColorTextPrimary"),
                                        }, "Date", "{0:dd.MM.yyyy}"),

                                        WithTextBinding(new Label
                                        {
                                            HorizontalOptions = LayoutOptions.StartAndExpand,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            TextColor = StaticResource<Color>("ColorTextPrimary"),
                                        }, "Activity"),

                                        WithTextBinding(new Label
                                        {
                                            WidthRequest = 80,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            TextColor = StaticResource<Color>("ColorTextPrimary"),
                                            HorizontalTextAlignment = TextAlignment.End,
                                        }, "StatusText"),
                                    },
                                },

                                WithTextBinding(new Label
                                {
                                    Margin = new Thickness(24, 0, 0, 0),
                                    VerticalTextAlignment = TextAlignment.Center,
                                    TextColor = StaticResource<Color>("ColorTextPrimary"),
                                    FontSize = (Double)new FontSizeConverter().ConvertFromInvariantString("Small"),
                                }, "Details"),
                            }
                        },
                    },
                },
                Tablet = new StackLayout
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(4, 8),
                    Children =
                    {
                        new Label { Style = StaticResource<Style>("SelectedIdicatorLabelStyle") },

                        new StackLayout
                        {
                            Spacing = 4,
                            Orientation = StackOrientation.Vertical,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Children =
                            {
                                new StackLayout
                                {
                                    // Unlike the phone row, this row fills the width so the
                                    // EndAndExpand status is pushed to the right edge, while
                                    // activity and details each get their own line below.
                                    Padding = 0,
                                    Spacing = 4,
                                    Orientation = StackOrientation.Horizontal,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Children =
                                    {
                                        new Label { Style = StaticResource<Style>("TransmittedIdicatorLabelStyle") },

                                        WithTextBinding(new Label
                                        {
                                            VerticalTextAlignment = TextAlignment.Center,
                                            TextColor = StaticResource<Color>("ColorTextPrimary"),
                                        }, "Date", "{0:dd.MM.yyyy}"),

                                        WithTextBinding(new Label
                                        {
                                            HorizontalOptions = LayoutOptions.EndAndExpand,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            TextColor = StaticResource<Color>("ColorTextPrimary"),
                                        }, "StatusText"),
                                    },
                                },

                                WithTextBinding(new Label
                                {
                                    VerticalTextAlignment = TextAlignment.Center,
                                    TextColor = StaticResource<Color>("ColorTextPrimary"),
                                }, "Activity"),

                                WithTextBinding(new Label
                                {
                                    VerticalTextAlignment = TextAlignment.Center,
                                    TextColor = StaticResource<Color>("ColorTextPrimary"),
                                    FontSize = (Double)new FontSizeConverter().ConvertFromInvariantString("Small"),
                                }, "Details"),
                            }
                        },
                    },
                }
            };
            // The OnIdiom is converted to a View here, using the device idiom at this moment; the
            // template does not switch layouts later.
            template.View = view;
            return template;
        }

        /// <summary>
        /// The view's own resources take precedence over application-wide ones. A missing key
        /// throws from the application dictionary, and a value of the wrong type throws on the
        /// cast, so every key used above must exist in one of the two with the matching type.
        /// </summary>
        private T StaticResource<T>(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            // Application.Current must already be set when the template is built.
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Returns the same label so calls can be nested inside collection initialisers.
        /// </summary>
        private static Label WithTextBinding(Label label, string path, string stringFormat = null) {
            // The path is resolved at runtime against the cell's BindingContext, the row item. A
            // renamed or missing property gives no compile error and leaves the label empty. The
            // stringFormat applies only when a value is present; "{0:dd.MM.yyyy}" renders a date
            // such as the 5th of March 2024 as 05.03.2024.
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
            return label;
        }
    }
}
