/*
 * A Xamarin.Forms content view that builds its layout from compiled XAML and exposes one bindable
 * boolean flag, false by default.
 */
using Seldenor;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Pickers
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvvmCross.Preserve(AllMembers = true)]
	public partial class PickerTitleView : ContentView
	{
		/// <summary>
		/// Registering the flag as a bindable property lets callers set it through bindings or
		/// styles; when no one sets it, it reads as false.
		/// </summary>
		public static readonly BindableProperty IsMultiSelectionModeProperty = BindableProperty.Create(nameof(IsMultiSelectionMode), typeof(bool), typeof(PickerTitleView), false);
		public bool IsMultiSelectionMode
		{
			get => (bool)GetValue(IsMultiSelectionModeProperty);
			set => SetValue(IsMultiSelectionModeProperty, value);
		}


		public PickerTitleView()
		{
			// Builds the view's child elements from the compiled XAML.
			InitializeComponent();
		}

	}
}
