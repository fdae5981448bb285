/*
 * Shows a modal working hours report as a Telerik data grid whose columns are built in code from
 * the view model's EmployeesDataTable. After the view model is set, the page listens for its
 * property changes and starts a background refresh. Each time EmployeesDataTable changes, the
 * grid's columns are rebuilt on the main thread and the table becomes the items source. The
 * unnamed first column's header shows a tappable report date. The named columns show rotated names
 * and values with two decimals.
 */
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using PelnoRio.Core.Localization;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.UI.ValueConverters;
using Telerik.XamarinForms.Common.Data;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(WrapInNavigationPage = true)]
    [Preserve(AllMembers = true)]
    public partial class WorkingHoursReportPage : MvxContentPage<WorkingHoursReportViewModel>
    {
        public WorkingHoursReportPage()
        {
            InitializeComponent();

            // This relies on the XAML declaring the close item first. On tablets it gets an icon
            // from app resources. Elsewhere it gets localized text bound through the Resources
            // indexer of the binding context.
            var closeButton = ToolbarItems[0];
            if (closeButton != null)
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    closeButton.IconImageSource = (FontImageSource)Application.Current.Resources["ToolbarIconClose"];
                }
                else
                {
                    closeButton.SetBinding(MenuItem.TextProperty, "Resources[WorkingHoursReportPageClose]");
                }
            }

            // Rows are grouped by the keys from WorkingHoursReportGroupKeyLookup. The descriptor
            // is added once here, so it stays in place when RefillReportGrid clears and re-adds
            // columns.
            var groupByEmployee = new DelegateGroupDescriptor
            {
                KeyLookup = new WorkingHoursReportGroupKeyLookup()
            };

            reportGrid.GroupDescriptors.Add(groupByEmployee);
        }

        private void RefillReportGrid()
        {
            // Marshalled to the main thread because the change notification can come from the
            // refresh started with Task.Run in OnViewModelSet.
            Device.BeginInvokeOnMainThread(() =>
            {
                reportGrid.Columns.Clear();

                var reportDataTable = ViewModel.EmployeesDataTable;
                var reportDataTableColumsCount = reportDataTable.Columns.Count;

                // The unnamed Id column comes first. Table columns below index 3 get no grid
                // column of their own. For example, a table with 10 columns gives Id plus 7 named
                // columns, for indexes 3 through 9.
                AddDataGridColumn("Id");
                for (var columnIndex = 3; 
                    columnIndex < reportDataTableColumsCount; 
                    ++columnIndex)
                {
                    var headerText = reportDataTable.Columns[columnIndex].ColumnName;
                    AddDataGridColumn(headerText, headerText);
                }

                reportGrid.ItemsSource = reportDataTable;
            });
        }

        private void AddDataGridColumn(string id, string name = null)
        {
            var column = new DataGridTextColumn
            {
                Name = name,
                HeaderText = name,
                PropertyName = id,
                HeaderStyle = new DataGridColumnHeaderStyle
                {
                    IsOptionsButtonVisible = false,
                    BackgroundColor = Color.White,
                    BorderColor = Color.LightGray,
                    BorderThickness = 0.5
                },
                CellDecorationStyle = new DataGridBorderStyle
                {
                    BorderColor = Color.LightGray,
                    BorderThickness = 0.5
                }
            };

            // The name decides the column's role. A named column formats values to two decimals
            // (7.5 shows as 7.50) and sizes to its content. The unnamed Id column stretches to
            // fill the remaining width.
            if (!string.IsNullOrEmpty(name))
            {
                column.CellContentFormat = "{0:0.00}";
                column.SizeMode = DataGridColumnSizeMode.Auto;
            }
            else
            {
                column.SizeMode = DataGridColumnSizeMode.Stretch;
            }

            column.HeaderContentTemplate = GetHeaderDataTemplate();
            // The selector is read from the page's resources, so the XAML must declare it under
            // this key.
            column.CellContentStyleSelector = (WorkingHoursReportCellContentSelector)Resources["WorkingHoursReportCellContentStyleSelector"];

            reportGrid.Columns.Add(column);
        }

        #region Templates

        /// <summary>
        /// Builds a fresh template for each column. Every header holds both a rotated name label
        /// and a date area. The column's Name, through two opposite converters, makes exactly one
        /// of them visible.
        /// </summary>
        private DataTemplate GetHeaderDataTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerGrid = new Grid();
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });

                var headerText = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 14,
                    TextColor = Color.Black,
                    Margin = 10,
                    HeightRequest = 100,
                    MinimumHeightRequest = 100,
                    MinimumWidthRequest = 200,
                    WidthRequest = 200,
                    Rotation = -90
                };

                headerText.SetBinding(Label.TextProperty, "HeaderText");
                headerText.SetBinding(Label.IsVisibleProperty, "Name", converter: new StringTemplatedConverter<bool> { EmptyString = false, NotEmptyString = true });
                // The label is laid out at 200 by 100 and rotated -90 degrees. It therefore fills
                // the 100-wide, 200-tall absolute layout, centered and reading bottom to top.
                AbsoluteLayout.SetLayoutBounds(headerText, new Rectangle(0.5, 0.5, 200, 100));
                AbsoluteLayout.SetLayoutFlags(headerText, AbsoluteLayoutFlags.PositionProportional);

                var dateLayout = new StackLayout
                {
                    Spacing = 0,
                    Margin = 10
                };
                // Tapping anywhere in the date area runs the view model's SelectDateCommand.
                dateLayout.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1,
                    Command = ViewModel.SelectDateCommand
                });

                var dateLabel = new Label
                {
                    FontSize = 16,
                    TextColor = Color.Black,
                    Text = AppStrings.WorkingHoursReportPageDate
                };

                // The entry only displays the date. It is disabled and input-transparent, so taps
                // reach the stack layout's recognizer.
                var dateEntry = new Entry
                {
                    IsEnabled = false,
                    InputTransparent = true
                };
                dateEntry.SetBinding(Entry.TextProperty, new Binding("ReportDate", BindingMode.OneWay, stringFormat: "{0:dd.MM.yyyy}"));
                // The header's own bindings resolve against the column (HeaderText, Name), so the
                // date binding needs the view model set as its context explicitly.
                dateEntry.BindingContext = ViewModel;

                dateLayout.SetBinding(IsVisibleProperty, "Name", converter: new StringTemplatedConverter<bool> { EmptyString = true, NotEmptyString = false });
                dateLayout.Children.Add(dateLabel);
                dateLayout.Children.Add(dateEntry);

                var headerAbsoluteLayout = new AbsoluteLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    HeightRequest = 200,
                    MinimumHeightRequest = 200,
                    MinimumWidthRequest = 100,
                    WidthRequest = 100,
                };
                headerAbsoluteLayout.Children.Add(headerText);
                headerGrid.Children.Add(headerAbsoluteLayout);
                headerGrid.Children.Add(dateLayout);

                return headerGrid;
            });
        }

        #endregion

        #region Event handlers

        private void Handle_ViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(WorkingHoursReportViewModel.EmployeesDataTable))
            {
                RefillReportGrid();
            }
        }

        #endregion

        /// <summary>
        /// The handler is subscribed before the refresh starts, so the first table change is not
        /// missed.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            ViewModel.PropertyChanged += Handle_ViewModelPropertyChanged;

            // The refresh runs on a thread-pool thread and is not awaited. Its result reaches the
            // grid only through the EmployeesDataTable change notification.
            Task.Run(ViewModel.RefreshReportAsync);
        }
    }
}
