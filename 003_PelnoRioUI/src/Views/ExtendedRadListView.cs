/*
 * Telerik RadListView subclass adding a bindable LongTapCommand, null by default and two-way
 * bound. The command is only stored here.
 */
using System.Windows.Input;

using Xamarin.Forms;

using Telerik.XamarinForms.DataControls;

namespace PelnoRio.UI.Views
{
	[MvvmCross.Preserve(AllMembers = true)]
	public class ExtendedRadListView : RadListView
	{
		public static readonly BindableProperty LongTapCommandProperty = BindableProperty.Create(
			nameof(LongTapCommand), typeof(ICommand), typeof(ExtendedRadListView),
			defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
		public ICommand LongTapCommand
		{
			get { return (ICommand)GetValue(LongTapCommandProperty); }
			set { SetValue(LongTapCommandProperty, value); }
		}
	}
}
