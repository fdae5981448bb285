using FFImageLoading.Forms;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using PelnoRio.Core.ViewModels.MasterDetail;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.UI.Effects;
using PelnoRio.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Reports
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(
        MasterDetailPosition.Detail,
        WrapInNavigationPage = true,
        Position = MasterDetailPosition.Detail)]
    [Preserve(AllMembers = true)]
    public partial class TimeReportingPage : MvxContentPage<TimeReportingViewModel>
    {
        public TimeReportingPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds one row template; the row is wrapped in a swipe view so that swiping
        /// right-to-left reveals the delete item.
        /// </summary>
        private View CreateTimeReportItemView()
        {
            var swipeView = new SwipeView();

            var deleteItem = new SwipeItem
            {
                IconImageSource = GetResource<ImageSource>("ToolbarIconTrash"),
                BackgroundColor = Color.Red
            };
            // The command is bound through collectionView because each row's binding context is
            // the entry itself, not the view model; the entry is passed as the parameter so the
            // command knows which row to delete.
            deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.DeleteItemCommand", source: collectionView));
            deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
            swipeView.RightItems.Add(deleteItem);

            // Nine columns: the 42-unit error marker, then four star columns that share the
            // remaining width evenly, each preceded by a 1-unit divider column.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(42) },
                    new ColumnDefinition { Width = new GridLength(1) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(1) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(1) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(1) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            // The row color depends on three flags of the entry together, so a multi-binding
            // passes all three to one converter; any change to one of them re-evaluates the color.
            var backgroundBinding = new MultiBinding
            {
                Converter = GetResource<IMultiValueConverter>("TimeReportingBackgroundColorConverter"),
                Bindings =
                {
                    new Binding("IsForeign"),
                    new Binding("OverlappingItem"),
                    new Binding("IsPause")
                }
            };
            grid.SetBinding(VisualElement.BackgroundColorProperty, backgroundBinding);

            var errorLabel = new ExtendedLabel
            {
                Margin = new Thickness(6, 0, 0, 0),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            errorLabel.SetBinding(Label.TextProperty, new Binding("HasError", converter: GetResource<IValueConverter>("ErrorStatusToSymbol")));
            errorLabel.SetBinding(Label.TextColorProperty, new Binding("HasError", converter: GetResource<IValueConverter>("ErrorStatusToColor")));
            errorLabel.SetBinding(Label.FontFamilyProperty, new Binding("HasError", converter: GetResource<IValueConverter>("ErrorStatusToFont")));
            // The marker only reacts to taps while the entry has an error, so the error command
            // never fires for a clean row.
            errorLabel.SetBinding(VisualElement.IsEnabledProperty, new Binding("HasError"));
            AddTapCommand(errorLabel, "BindingContext.ShowEntryErrorCommand");
            // Children are placed by column index, so the indices here must follow the column
            // order defined above.
            grid.Children.Add(errorLabel, 0, 0);

            grid.Children.Add(CreateDivider(), 1, 0);
            grid.Children.Add(CreateSelectableLabel("From", "TimeReportingTimeConverter", "BindingContext.SelectTimeFromCommand"), 2, 0);
            grid.Children.Add(CreateDivider(), 3, 0);
            grid.Children.Add(CreateSelectableLabel("To", "TimeReportingTimeConverter", "BindingContext.SelectTimeToCommand"), 4, 0);
            grid.Children.Add(CreateDivider(), 5, 0);
            grid.Children.Add(CreateSelectableLabel("WageTypeStr", "TimeReportingWageTypeConverter", "BindingContext.SelectWageTypeCommand"), 6, 0);
            grid.Children.Add(CreateDivider(), 7, 0);

            var durationLabel = new Label
            {
                Margin = new Thickness(0, 0, 6, 0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center
            };
            durationLabel.SetBinding(Label.TextProperty, new Binding("DurationStr"));
            grid.Children.Add(durationLabel, 8, 0);

            swipeView.Content = grid;
            return swipeView;
        }

        private ExtendedLabel CreateSelectableLabel(string path, string converterKey, string commandPath)
        {
            var label = new ExtendedLabel
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center
            };
            // The converter returns formatted text, so the binding targets FormattedText rather
            // than Text.
            label.SetBinding(Label.FormattedTextProperty, new Binding(path, converter: GetResource<IValueConverter>(converterKey)));
            AddTapCommand(label, commandPath);
            return label;
        }

        private void AddTapCommand(ExtendedLabel label, string commandPath)
        {
            // Like the delete item, the tap command is resolved on the collection view's binding
            // context, and the row's entry becomes the parameter.
            label.SetBinding(ExtendedLabel.TapCommandProperty, new Binding(commandPath, source: collectionView));
            label.SetBinding(ExtendedLabel.TapCommandParameterProperty, new Binding("."));
            label.Effects.Add(new TransparentSelectableEffect
            {
                IsBorderless = true,
                Color = GetResource<Color>("ColorEffectRipple")
            });
        }

        private BoxView CreateDivider()
        {
            return new BoxView
            {
                Margin = GetResource<Thickness>("MarginDivider"),
                HeightRequest = GetResource<double>("HeightDivider"),
                Color = GetResource<Color>("ColorEffectBorder")
            };
        }

        /// <summary>
        /// Looks up the key in the page's own resources first, then falls back to the application's
        /// resources, so a page entry overrides an app-wide one. A missing app key or a value of
        /// another type throws rather than returning a default.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
    }
}
