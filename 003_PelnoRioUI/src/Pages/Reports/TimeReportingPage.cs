/*
 * Builds, in code, the row shown for one time entry: a one-row grid with an error-status cell and
 * four text cells for start, end, wage type and duration, separated by thin dividers.
 * LoadDataTemplate creates and binds the controls, and the helpers make dividers and labels and
 * look up resources and named elements. Both lookups walk parentValues in order. If parentValues
 * is null, resources come only from the application and the tap command binding gets a null
 * source.
 */
namespace PelnoRio.UI.Pages.Reports {
    using MvvmCross.Forms.Views;
    using PelnoRio.Core.ViewModels.Reports;
    using PelnoRio.UI.Effects;
    using PelnoRio.UI.Views;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public partial class TimeReportingPage : MvxContentPage<TimeReportingViewModel> {

        private sealed partial class TimeEntryTemplate {

            /// <summary>
            /// Elements searched first to last for resources and named elements; may be null.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate() {
                Grid grid = new Grid();
                // Each built row gets a fresh name scope of its own.
                NameScope.SetNameScope(grid, new NameScope());

                // The converter receives the three values in the order they are added: IsForeign,
                // OverlappingItem, IsPause.
                MultiBinding backgroundBinding = new MultiBinding {
                    Converter = (IMultiValueConverter)FindResource("TimeReportingBackgroundColorConverter")
                };
                backgroundBinding.Bindings.Add(new Binding("IsForeign"));
                backgroundBinding.Bindings.Add(new Binding("OverlappingItem"));
                backgroundBinding.Bindings.Add(new Binding("IsPause"));
                grid.SetBinding(VisualElement.BackgroundColorProperty, backgroundBinding);

                // Column 0 is a fixed 42-unit error cell. Columns 1, 3, 5 and 7 are one unit wide
                // for dividers, and columns 2, 4, 6 and 8 split the remaining width equally as
                // star columns.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(42) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                ExtendedLabel errorLabel = new ExtendedLabel {
                    Margin = new Thickness(6, 0, 0, 0),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(errorLabel, 0);
                Grid.SetColumn(errorLabel, 0);
                // Text, color and font are each derived from HasError by a separate converter.
                // IsEnabled is bound straight to HasError, so the label is enabled only while
                // HasError is true.
                errorLabel.SetBinding(Label.TextProperty, new Binding("HasError", converter: (IValueConverter)FindResource("ErrorStatusToSymbol")));
                errorLabel.SetBinding(Label.TextColorProperty, new Binding("HasError", converter: (IValueConverter)FindResource("ErrorStatusToColor")));
                errorLabel.SetBinding(Label.FontFamilyProperty, new Binding("HasError", converter: (IValueConverter)FindResource("ErrorStatusToFont")));
                errorLabel.SetBinding(VisualElement.IsEnabledProperty, new Binding("HasError"));
                // The command comes from the binding context of the element named collectionView
                // in the parents' name scopes. The "." parameter passes the entry item itself.
                errorLabel.SetBinding(ExtendedLabel.TapCommandProperty, new Binding("BindingContext.ShowEntryErrorCommand", source: FindByName("collectionView")));
                errorLabel.SetBinding(ExtendedLabel.TapCommandParameterProperty, new Binding("."));
                // A borderless ripple effect whose color comes from the ColorEffectRipple
                // resource.
                TransparentSelectableEffect rippleEffect = new TransparentSelectableEffect();
                rippleEffect.IsBorderless = true;
                rippleEffect.Color = (Color)FindResource("ColorEffectRipple");
                errorLabel.Effects.Add(rippleEffect);
                grid.Children.Add(errorLabel);

                grid.Children.Add(CreateDivider(1));

                Label fromLabel = CreateSmallLabel(2);
                // The colon is escaped so it is taken literally; a value of 8 hours 5 minutes
                // shows as 08:05.
                fromLabel.SetBinding(Label.FormattedTextProperty, new Binding("From", stringFormat: "{0:hh\\:mm}"));
                grid.Children.Add(fromLabel);

                grid.Children.Add(CreateDivider(3));

                Label toLabel = CreateSmallLabel(4);
                toLabel.SetBinding(Label.FormattedTextProperty, new Binding("To", stringFormat: "{0:hh\\:mm}"));
                grid.Children.Add(toLabel);

                grid.Children.Add(CreateDivider(5));

                Label wageTypeLabel = CreateSmallLabel(6);
                wageTypeLabel.SetBinding(Label.TextProperty, new Binding("WageTypeStr"));
                grid.Children.Add(wageTypeLabel);

                grid.Children.Add(CreateDivider(7));

                Label durationLabel = CreateSmallLabel(8);
                // Only the last cell gets a right margin, matching the error cell's left margin so
                // content keeps clear of both edges.
                durationLabel.Margin = new Thickness(0, 0, 6, 0);
                durationLabel.SetBinding(Label.TextProperty, new Binding("DurationStr"));
                grid.Children.Add(durationLabel);

                return grid;
            }

            /// <summary>
            /// This is an instance method because its margin, height and color come from
            /// FindResource. A missing key throws while the row is being built.
            /// </summary>
            private BoxView CreateDivider(int column) {
                BoxView divider = new BoxView();
                Grid.SetRow(divider, 0);
                Grid.SetColumn(divider, column);
                divider.Margin = (Thickness)FindResource("MarginDivider");
                divider.HeightRequest = (double)FindResource("HeightDivider");
                divider.Color = (Color)FindResource("ColorEffectBorder");
                return divider;
            }

            /// <summary>
            /// This is static because it reads no resources; it sets only the small named font
            /// size, centering and grid position.
            /// </summary>
            private static Label CreateSmallLabel(int column) {
                Label label = new Label {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(label, 0);
                Grid.SetColumn(label, column);
                return label;
            }

            /// <summary>
            /// The first VisualElement parent whose resources hold the key wins, and later parents
            /// are not checked. Only after all parents are checked do the application resources get
            /// searched. A key found nowhere throws KeyNotFoundException.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value)) {
                            return value;
                        }
                    }
                }
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out object applicationValue)) {
                    return applicationValue;
                }
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }

            /// <summary>
            /// Checks the name scope of each BindableObject parent in order and returns the first
            /// non-null match. Returns null when parentValues is null or no scope holds the name.
            /// </summary>
            private object FindByName(string name) {
                if (parentValues == null) {
                    return null;
                }
                foreach (object parent in parentValues) {
                    if (parent is BindableObject bindable) {
                        INameScope scope = NameScope.GetNameScope(bindable);
                        object found = scope?.FindByName(name);
                        if (found != null) {
                            return found;
                        }
                    }
                }
                return null;
            }
        }
    }
}
