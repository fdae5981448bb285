[assembly: Xamarin.Forms.ExportRenderer(typeof(Rg.Plugins.Popup.Pages.PopupPage), typeof(PelnoRio.Droid.Renderers.MvxPopupPageRenderer))]

namespace PelnoRio.Droid.Renderers
{
	using Android.App;
	using Android.Content;
	using Android.Views;
	using Microsoft.Extensions.Logging;
	using MvvmCross;
	using Rg.Plugins.Popup.Droid.Renderers;
	using Rg.Plugins.Popup.Pages;
	using System;
	using Xamarin.Forms;
	using View = Android.Views.View;

	/// <summary>
	/// Renderer for popup pages.
	/// </summary>
	[MvvmCross.Preserve(AllMembers = true)]
	public class MvxPopupPageRenderer : PopupPageRenderer
	{
		/// <summary>
		/// The logger.
		/// </summary>
		private readonly ILogger<MvxPopupPageRenderer> _logger;

		/// <summary>
		/// Is disposed?
		/// </summary>
		private bool _disposed;

		/// <summary>
		/// Rectangle of the last visible display frame in order to calc the size of the window
		/// </summary>
		private Android.Graphics.Rect _lastVisibleRect;

		/// <summary>
		/// Initializes a new instance of the <see cref="MvxPopupPageRenderer"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public MvxPopupPageRenderer(Context context) : base(context)
		{
			_logger = Mvx.IoCProvider.Resolve<ILoggerFactory>().CreateLogger<MvxPopupPageRenderer>();
		}

		/// <summary>
		/// Gets the current element.
		/// </summary>
		private PopupPage CurrentElement => (PopupPage)Element;

		/// <summary>
		/// Called when [attached to window].
		/// </summary>
		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();
			// Each attach adds one handler and the matching detach removes it, so handlers never
			// pile up on the observer.
			ViewTreeObserver.GlobalLayout += GlobalLayoutObserver;
		}

		/// <summary>
		/// Called when [detached from window].
		/// </summary>
		protected override void OnDetachedFromWindow()
		{
			// Unsubscribe before the base detach so the handler no longer runs once the view
			// leaves the window.
			ViewTreeObserver.GlobalLayout -= GlobalLayoutObserver;
			base.OnDetachedFromWindow();
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing">
		/// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_disposed = true;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Global layout observer
		/// Re-layout if the last visible frame is changed
		///
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void GlobalLayoutObserver(object sender, EventArgs e)
		{
			try
			{
				var currentElement = CurrentElement;
				// The observer can still fire after Dispose(true); skip the work then.
				if (_disposed || currentElement == null)
				{
					return;
				}

				// A Context that is not an Activity makes this cast throw; the catch below logs
				// it. Without a DecorView the rectangle stays empty.
				var topView = ((Activity)Context)?.Window?.DecorView;
				var visibleRect = new Android.Graphics.Rect();
				topView?.GetWindowVisibleDisplayFrame(visibleRect);

				// Flattened strings compare the rectangle values, not the Rect objects. On the
				// first pass _lastVisibleRect is null, so the result is null, which differs from
				// any string and forces one layout. The layout that RequestLayout triggers finds
				// an equal rectangle, so it does not repeat.
				if (_lastVisibleRect?.FlattenToString() != visibleRect.FlattenToString())
				{
					_lastVisibleRect = visibleRect;
					RequestLayout();
				}
			}
			catch (Exception ex)
			{
				// Logged and not rethrown, so a failure here does not break the layout pass.
				_logger.LogError(ex, "Cannot update the layout");
			}
		}
	}
}
