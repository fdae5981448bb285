using System;
using MvvmCross;
using Seldenor.FormsKit;
using PelnoRio.Core.ViewModels.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Reports
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[Preserve(AllMembers = true)]
	public partial class ServiceEditFormView : ContentView
	{
		public ServiceEditFormView()
		{
			InitializeComponent();

			BindingContextChanged += SuggestionsView_BindingContextChanged;

			ClearButton.SelectionChanged += ClearButton_SelectionChanged;
			
		}

		private void ClearButton_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Every selection change snaps the selection back to the first item.
			ClearButton.SelectedItem = 0;
		}

		/// <summary>
		/// Row spacing is set back to 8 whenever a value field loses focus.
		/// </summary>
		private void Handle_EntryUnfocused(object sender, FocusEventArgs e) => GridDataEditor.RowSpacing = 8d;

		private void Handle_EntryFocused(object sender, FocusEventArgs e)
		{
		}

		/// <summary>
		/// Leaving the field on the keyboard's done key also fires the unfocused handler.
		/// </summary>
		private void Handle_EntryCompleted(object sender, EventArgs e)
		{
			((Entry)sender).Unfocus();
		}

		void SuggestionsView_BindingContextChanged(object sender, EventArgs e)
		{
			// Remember the Reference to the ModalPopup for closing it later
			_modalHost = this.BindingContext as Seldenor.ModalPopup.MvvmCross.ViewModels.ModalPopupViewModel;
		}

		private View LoadReportItemTemplate()
		{
			// Each row's binding context is its report line, so read-only state and the delete
			// command come from the nearest ancestor context of type ServiceEditFormViewModel.
			var viewModelSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ServiceEditFormViewModel));

			var deleteItem = new SwipeItem
			{
				BackgroundColor = FindResource<Color>("ColorTextNegative"),
				IconImageSource = new FontImageSource
				{
					Glyph = "\uF2ED",
					Size = 18d,
					Color = FindResource<Color>("ColorTextSecondary"),
					FontFamily = FindResource<string>("fontAwesome5")
				}
			};
			deleteItem.SetBinding(MenuItem.IsEnabledProperty, CreateNotReadOnlyBinding(viewModelSource));
			deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("DeleteReportItemDataCommand", source: viewModelSource));
			// The parameter is the row's own item, so the delete command knows which report line
			// to remove.
			deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("BindingContext", source: RelativeBindingSource.Self));

			var grid = new Grid
			{
				ColumnSpacing = 6d,
				Padding = new Thickness(18d, 0d, 8d, 0d),
				ColumnDefinitions = new OnIdiom<ColumnDefinitionCollection>
				{
					Tablet = FindResource<ColumnDefinitionCollection>("ColumnsTabletDataEditor"),
					Phone = FindResource<ColumnDefinitionCollection>("ColumnsPhoneDataEditor")
				}
			};
			grid.SetBinding(VisualElement.WidthRequestProperty, CreateCellWidthBinding());

			grid.Children.Add(CreateDataEditorLabel(0, "Id"));
			grid.Children.Add(CreateDataEditorLabel(1, "Text"));
			grid.Children.Add(CreateDataEditorLabel(2, "Unit"));

			var valueEntry = new ExtendedEntry
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.End,
				Keyboard = Keyboard.Numeric,
				FontSize = FindResource<double>("FontSizeDataEditor"),
				TextColor = FindResource<Color>("ColorTextPrimary"),
				TintColor = FindResource<Color>("ColorPrimary")
			};
			Grid.SetColumn(valueEntry, 3);
			valueEntry.SetBinding(VisualElement.IsEnabledProperty, CreateNotReadOnlyBinding(viewModelSource));
			valueEntry.SetBinding(Entry.TextProperty, "ValueStr");
			// The background turns to the error color while the line's input cannot be parsed.
			valueEntry.SetBinding(VisualElement.BackgroundColorProperty, new Binding("HasParsingError", converter: FindResource<IValueConverter>("ParsingFlagToColor")));
			valueEntry.SetValue(ExtendedEntry.HasUnderlineProperty, true);
			valueEntry.SetValue(ExtendedEntry.ButtonProperty, ExtendedEntry.ExtendedEntryButton.None);
			valueEntry.Focused += Handle_EntryFocused;
			valueEntry.Unfocused += Handle_EntryUnfocused;
			valueEntry.Completed += Handle_EntryCompleted;
			grid.Children.Add(valueEntry);

			var swipeView = new SwipeView
			{
				RightItems = new SwipeItems { deleteItem },
				Content = grid
			};
			// Proportional bounds of 0, 0, 1, 1 make the swipe view fill the whole absolute
			// layout.
			AbsoluteLayout.SetLayoutBounds(swipeView, new Rectangle(0d, 0d, 1d, 1d));
			AbsoluteLayout.SetLayoutFlags(swipeView, AbsoluteLayoutFlags.All);
			swipeView.SetBinding(VisualElement.WidthRequestProperty, CreateCellWidthBinding());
			// The row is locked as a whole when the report is read-only, in addition to the delete
			// item and the entry.
			swipeView.SetBinding(VisualElement.IsEnabledProperty, CreateNotReadOnlyBinding(viewModelSource));

			var layout = new AbsoluteLayout();
			layout.SetBinding(VisualElement.WidthRequestProperty, CreateCellWidthBinding());
			layout.Children.Add(swipeView);
			return layout;
		}

		private Label CreateDataEditorLabel(int column, string path)
		{
			var label = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = FindResource<double>("FontSizeDataEditor"),
				TextColor = FindResource<Color>("ColorTextPrimary")
			};
			Grid.SetColumn(label, column);
			label.SetBinding(Label.TextProperty, path);
			return label;
		}

		private Binding CreateCellWidthBinding()
		{
			// All three row layers bind to the same source width, so the grid, swipe view and
			// outer layout stay equally wide.
			return new Binding("Width", converter: FindResource<IValueConverter>("CellFitWidthConverter"), source: stackLayoutEmployees);
		}

		private Binding CreateNotReadOnlyBinding(RelativeBindingSource viewModelSource)
		{
			return new Binding("IsReadOnly", converter: FindResource<IValueConverter>("Not"), source: viewModelSource);
		}

		private T FindResource<T>(string key)
		{
			// Local resources win over application resources, so a page can override a shared key.
			// A key missing from both throws, and a value of another type fails the cast.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (T)value;
			return (T)Application.Current.Resources[key];
		}
	}
}
