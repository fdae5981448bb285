/*
 * Base popup page that places three child views in an absolute layout: a cancellable area at the
 * top, the main view covering the bottom share of the height, and a toolbar sitting just above the
 * main view. Subclasses supply the views, the device info and that share. Layout reruns only when
 * the allocated size changes, unless forced. For example, with height 800 and share 0.6, the
 * cancellable area is 320 tall and the main view starts at 320 with 480 minus a platform inset.
 * The toolbar starts 320 minus its own height.
 */
using Xamarin.Forms;

using MvvmCross;
using MvvmCross.Navigation;

using Seldenor.ModalPopup.Views;
using Seldenor.FormsKit;

using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.Device;
using PelnoRio.Core.Services.UserAuth;

namespace PelnoRio.UI
{
	public abstract class MvxBottomPopupPageBase<TViewModel> : MvxPopupPage<TViewModel>
		where TViewModel : class, MvvmCross.ViewModels.IMvxViewModel
	{
		protected readonly double _toolbarHeight;

		protected abstract IDeviceInfoAdapter DeviceInfoAdapter { get; }

		protected abstract View ViewCancellable { get; }
		protected abstract View MainView { get; }
		protected abstract View ToolbarView { get; }

		protected double LastWidth { get; private set; }
		protected double LastHeight { get; private set; }

		protected abstract double GetLayoutProportionalHeight(double height);

		protected MvxBottomPopupPageBase() : base()
		{
			// The toolbar height comes from the app resource SizeButtonIcon, which must hold a
			// double or the cast fails.
			_toolbarHeight = (double)Application.Current.Resources["SizeButtonIcon"];
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			// Children are placed before the base handler runs with the same size.
			LayoutChildren(width, height, false);

			base.OnSizeAllocated(width, height);
		}

		protected virtual bool LayoutChildren(double width, double height, bool forceLayout)
		{
			// A forced layout bypasses the size check, so subclasses can reapply bounds at the
			// stored size.
			if (!ShouldLayout(width, height) && !forceLayout)
			{
				return false;
			}

			LastWidth = width;
			LastHeight = height;

			var proportionalHeight = GetLayoutProportionalHeight(height);
			var statusBarHeight = DeviceInfoAdapter.StatusBarHeightInPoints;
			var softButtonsBarHeightInPoints = DeviceInfoAdapter.SoftButtonsBarHeightInPoints;
			var softButtonsBarWidthInPoints = DeviceInfoAdapter.SoftButtonsBarWidthInPoints;

			// The status bar inset is dropped below iOS 11.
			if (!DeviceInfoAdapter.OSInfo.Is_iOS11_OrNewer())
			{
				statusBarHeight = 0;
			}

			// Soft-button bar sizes are dropped below Android Lollipop.
			if (!DeviceInfoAdapter.OSInfo.IsAndroidLollipopOrNewer())
			{
				/// Some device doesn't have soft buttons bar.
				/// Putting zero to soft buttons bar has no impact in these devices.
				softButtonsBarHeightInPoints = 0;
				softButtonsBarWidthInPoints = 0;
			}

			AbsoluteLayout.SetLayoutFlags(ViewCancellable, AbsoluteLayoutFlags.None);
			// Every view is narrowed by the soft-button bar width. The cancellable area fills the
			// height that the proportional share leaves above the main view.
			AbsoluteLayout.SetLayoutBounds(ViewCancellable, new Rectangle(0, 0, width - softButtonsBarWidthInPoints, LastHeight * (1 - proportionalHeight)));
			ViewCancellable.IsVisible = true;

			AbsoluteLayout.SetLayoutFlags(MainView, AbsoluteLayoutFlags.None);
			// The main view's height is reduced by the inset OnPlatform picks from the status bar
			// and soft-button bar heights.
			AbsoluteLayout.SetLayoutBounds(MainView, new Rectangle(0, LastHeight * (1 - proportionalHeight), width - softButtonsBarWidthInPoints, LastHeight * (proportionalHeight) - this.OnPlatform(statusBarHeight, softButtonsBarHeightInPoints)));
			MainView.IsVisible = true;

			AbsoluteLayout.SetLayoutFlags(ToolbarView, AbsoluteLayoutFlags.None);
			// The toolbar ends exactly where the main view starts, overlapping the bottom of the
			// cancellable area.
			AbsoluteLayout.SetLayoutBounds(ToolbarView, new Rectangle(0, LastHeight * (1 - proportionalHeight) - _toolbarHeight, width - softButtonsBarWidthInPoints, _toolbarHeight));
			ToolbarView.IsVisible = true;

			return true;
		}

		/// <summary>
		/// Zero or negative sizes and a size equal to the last one laid out both skip layout.
		/// </summary>
		protected bool ShouldLayout(double width, double height)
		{
			if (width <= 0 || height <= 0)
			{
				return false;
			}

			// Only layout if there is a change
			if (LastWidth == width && LastHeight == height)
			{
				return false;
			}

			return true;
		}
	}
}
