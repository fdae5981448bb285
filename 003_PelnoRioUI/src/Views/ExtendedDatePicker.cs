/*
 * DatePicker subclass adding a bindable HasUnderline flag, false by default and two-way bound. The
 * value is only stored here.
 */
using Xamarin.Forms;

namespace PelnoRio.UI.Views
{
	[MvvmCross.Preserve(AllMembers = true)]
	public class ExtendedDatePicker : DatePicker
	{
        public static readonly BindableProperty HasUnderlineProperty = BindableProperty.Create(
            nameof(HasUnderline), typeof(bool), typeof(ExtendedDatePicker),
            defaultValue: false, defaultBindingMode: BindingMode.TwoWay);
        public bool HasUnderline
        {
            get { return (bool)GetValue(HasUnderlineProperty); }
            set { SetValue(HasUnderlineProperty, value); }
        }
    }
}
