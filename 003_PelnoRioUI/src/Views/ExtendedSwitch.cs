/*
 * Switch subclass adding a bindable Color property, defaulting to Color.Default and two-way bound.
 * The value is only stored here.
 */
using Xamarin.Forms;

namespace PelnoRio.UI.Views
{
	[MvvmCross.Preserve(AllMembers = true)]
	public class ExtendedSwitch : Switch
	{
		public static readonly BindableProperty ColorProperty = BindableProperty.Create(
			nameof(Color), typeof(Color), typeof(ExtendedSwitch),
			defaultValue: Color.Default, defaultBindingMode: BindingMode.TwoWay);
		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}
	}
}
