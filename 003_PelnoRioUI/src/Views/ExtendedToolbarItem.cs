using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.Views
{
	/// <summary>
	/// A toolbar item that can be hidden: Xamarin.Forms toolbar items have no IsVisible, so a
	/// hidden item is taken out of its page's toolbar and put back at its place when shown again.
	/// That happens on the next turn of the main thread, as the page may be going through its
	/// toolbar items (handing them its binding context) when IsVisible changes.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class ExtendedToolbarItem : ToolbarItem
	{
		public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(
			nameof(IsVisible), typeof(bool), typeof(ExtendedToolbarItem), true,
			propertyChanged: (bindable, oldValue, newValue) => Device.BeginInvokeOnMainThread(((ExtendedToolbarItem)bindable).UpdateToolbar));

		private Page _page;
		private int _index;

		public bool IsVisible
		{
			get => (bool)GetValue(IsVisibleProperty);
			set => SetValue(IsVisibleProperty, value);
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();
			if (Parent is Page page)
				_page = page;
			Device.BeginInvokeOnMainThread(UpdateToolbar);
		}

		private void UpdateToolbar()
		{
			var items = _page?.ToolbarItems;
			if (items == null)
				return;
			if (!IsVisible && items.Contains(this))
			{
				_index = items.IndexOf(this);
				items.Remove(this);
			}
			else if (IsVisible && !items.Contains(this))
			{
				items.Insert(System.Math.Min(_index, items.Count), this);
			}
		}
	}
}
