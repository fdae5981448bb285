using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.UI.Effects;
using PelnoRio.UI.Views;
using Xamarin.Forms;

namespace PelnoRio.UI.Pages.Reports
{
    public partial class ServiceEditFormView : ContentView
    {
        /// <summary>
        /// Builds the view for one employee row: a swipeable header with inventory number, name,
        /// total hours and an add button, followed by that employee's report items. The returned
        /// layout takes its binding context from the employee item it is created for.
        /// </summary>
        internal object LoadDataTemplate()
        {
            // Looks in this view's resources first and falls back to the application resources;
            // the fallback indexer throws when neither holds the key, so every key used below must
            // exist in one of them.
            object Resource(string key) =>
                Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

            // The row's own binding context is the employee, so commands and the read-only flag
            // are fetched from the nearest ancestor whose binding context is a
            // ServiceEditFormViewModel.
            RelativeBindingSource ViewModelSource() =>
                new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ServiceEditFormViewModel));

            Binding NotReadOnlyBinding() =>
                new Binding("IsReadOnly", converter: (IValueConverter)Resource("Not"), source: ViewModelSource());

            // Both the absolute layout and the grid take their width from the employees stack
            // layout through the converter, so every row gets the same width.
            Binding CellWidthBinding() =>
                new Binding("Width", converter: (IValueConverter)Resource("CellFitWidthConverter"), source: stackLayoutEmployees);

            var employeeLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };

            var absoluteLayout = new AbsoluteLayout();
            absoluteLayout.SetBinding(VisualElement.WidthRequestProperty, CellWidthBinding());

            var swipeView = new SwipeView();
            swipeView.SetBinding(VisualElement.IsEnabledProperty, NotReadOnlyBinding());
            // Proportional bounds (0, 0, 1, 1) with all flags make the swipe view fill the whole
            // absolute layout.
            AbsoluteLayout.SetLayoutBounds(swipeView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(swipeView, AbsoluteLayoutFlags.All);

            var deleteItem = new SwipeItem
            {
                BackgroundColor = (Color)Resource("ColorTextNegative"),
                IconImageSource = new FontImageSource
                {
                    Glyph = "\uF2ED",
                    Size = 18,
                    Color = (Color)Resource("ColorTextSecondary"),
                    FontFamily = (string)Resource("fontAwesome5")
                }
            };
            deleteItem.SetBinding(MenuItem.IsEnabledProperty, NotReadOnlyBinding());
            deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("DeleteEmployeeCommand", source: ViewModelSource()));
            // Self here is the swipe item, which passes its inherited binding context, the
            // employee, to the delete command.
            deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("BindingContext", source: RelativeBindingSource.Self));
            swipeView.RightItems = new SwipeItems { deleteItem };

            var grid = new Grid
            {
                ColumnSpacing = 6,
                Padding = new Thickness(18, 0, 8, 0),
                BackgroundColor = (Color)Resource("ColorAccentLighter"),
                ColumnDefinitions = new OnIdiom<ColumnDefinitionCollection>
                {
                    Tablet = (ColumnDefinitionCollection)Resource("ColumnsTabletDataEditor"),
                    Phone = (ColumnDefinitionCollection)Resource("ColumnsPhoneDataEditor")
                }
            };
            grid.SetBinding(VisualElement.WidthRequestProperty, CellWidthBinding());

            var invNoLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = (double)Resource("FontSizeDataEditor"),
                TextColor = (Color)Resource("ColorTextPrimary")
            };
            Grid.SetColumn(invNoLabel, 0);
            invNoLabel.SetBinding(Label.TextProperty, "InvNo");
            grid.Children.Add(invNoLabel);

            var nameLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = (double)Resource("FontSizeDataEditor"),
                TextColor = (Color)Resource("ColorTextPrimary")
            };
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, "Name");
            grid.Children.Add(nameLabel);

            // The spacer columns keep the total hours and the add button apart; their widths come
            // from the shared column resources.
            var firstSpacer = new BoxView();
            Grid.SetColumn(firstSpacer, 2);
            grid.Children.Add(firstSpacer);

            var totalHoursLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = (double)Resource("FontSizeDataEditor"),
                TextColor = (Color)Resource("ColorTextPrimary")
            };
            Grid.SetColumn(totalHoursLabel, 3);
            totalHoursLabel.SetBinding(Label.TextProperty, "TotalHours");
            grid.Children.Add(totalHoursLabel);

            var secondSpacer = new BoxView();
            Grid.SetColumn(secondSpacer, 4);
            grid.Children.Add(secondSpacer);

            var addLabel = new ExtendedLabel
            {
                Text = "\uF067",
                FontSize = 18,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = (double)Resource("SizeButtonIconSmall"),
                WidthRequest = (double)Resource("SizeButtonIconSmall"),
                FontFamily = (string)Resource("fontAwesome5"),
                TextColor = (Color)Resource("ColorTextPrimaryLight")
            };
            Grid.SetColumn(addLabel, 5);
            addLabel.SetBinding(VisualElement.IsEnabledProperty, NotReadOnlyBinding());
            // Visibility follows IsEnabled, so the add button is hidden rather than greyed out
            // while the report is read-only.
            addLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabled", source: RelativeBindingSource.Self));
            addLabel.SetBinding(ExtendedLabel.TapCommandProperty, new Binding("AddEmployeeReportDataToEmployeeCommand", source: ViewModelSource()));
            // Passes the employee from the label's inherited binding context, so the command knows
            // which employee receives the new report data.
            addLabel.SetBinding(ExtendedLabel.TapCommandParameterProperty, new Binding("BindingContext", source: RelativeBindingSource.Self));
            addLabel.Effects.Add(new TransparentSelectableEffect
            {
                IsBorderless = true,
                Color = (Color)Resource("ColorEffectRipple")
            });
            grid.Children.Add(addLabel);

            swipeView.Content = grid;
            absoluteLayout.Children.Add(swipeView);
            employeeLayout.Children.Add(absoluteLayout);

            var reportItemsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(0)
            };
            // Report items bind to the employee's ReportItems; the selector resource picks a
            // template for each item.
            reportItemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "ReportItems");
            BindableLayout.SetItemTemplateSelector(reportItemsLayout, (DataTemplateSelector)Resource("EmployeeReportItemDataTemplateSelector"));
            employeeLayout.Children.Add(reportItemsLayout);

            return employeeLayout;
        }
    }
}
