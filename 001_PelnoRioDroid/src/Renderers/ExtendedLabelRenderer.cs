/*
 * Renders the extended label on Android, turning touches on the native text view into the
 * element's tap and double-tap commands. One DoubleTapTouchListener is created when an element
 * first attaches. Its Tap and DoubleTap events are subscribed only while the matching command is
 * set, and two flags record the subscriptions so that no handler is added twice. Text changes also
 * reapply gravity from the element's alignments, and disposal detaches the listener and both
 * handlers.
 */
using System;
using Android.Content;
using Android.Views;
using MvvmCross;
using MvvmCross.Base;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using PelnoRio.Droid.Helpers;
using PelnoRio.UI.Views;

[assembly: ExportRenderer(typeof(ExtendedLabel), typeof(PelnoRio.Droid.Renderers.ExtendedLabelRenderer))]

namespace PelnoRio.Droid.Renderers
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class ExtendedLabelRenderer : LabelRenderer
    {
        /// <summary>
        /// This is created once, in OnElementChanged. It is null before that and after disposal.
        /// </summary>
        private DoubleTapTouchListener _tapListener;
        /// <summary>
        /// Each flag records whether its handler is currently subscribed, so the Update methods add
        /// or remove it exactly once.
        /// </summary>
        private bool _listeningTaps;
        private bool _listeningDoubleTaps;
        
        private ExtendedLabel ExtendedElement => (ExtendedLabel)Element;

        public ExtendedLabelRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            // This runs only when an element first attaches. The handlers read ExtendedElement
            // when an event fires, so they act on whichever element is current.
            if (e.OldElement == null && e.NewElement != null)
            {
                Control.Clickable = true;
                _tapListener = new DoubleTapTouchListener(Context);
                // Subscriptions are set before the listener is installed, so the first touch
                // already reaches any command that is set.
                UpdateTapListener();
                UpdateDoubleTapListener();
                Control.SetOnTouchListener(_tapListener);
            }
        }

        private void UpdateTapListener()
        {
            if (ExtendedElement.TapCommand != null)
            {
                if (!_listeningTaps)
                {
                    _tapListener.Tap += Handle_Tap;
                    _listeningTaps = true;
                }
            }
            else if (_listeningTaps)
            {
                _tapListener.Tap -= Handle_Tap;
                _listeningTaps = false;
            }
        }

        private void UpdateDoubleTapListener()
        {
            if (ExtendedElement.DoubleTapCommand != null)
            {
                if (!_listeningDoubleTaps)
                {
                    _tapListener.DoubleTap += Handle_DoubleTap;
                    _listeningDoubleTaps = true;
                }
            }
            else if (_listeningDoubleTaps)
            {
                _tapListener.DoubleTap -= Handle_DoubleTap;
                _listeningDoubleTaps = false;
            }
        }

        void Handle_Tap(object sender, EventArgs e)
        {
            var clickedElement = ExtendedElement;
            // The command is checked again at event time because it may have been cleared or
            // disabled since subscribing. CanExecute with the same parameter gates the call.
            if (clickedElement != null && clickedElement.IsEnabled && clickedElement.TapCommand != null
                && clickedElement.TapCommand.CanExecute(clickedElement.TapCommandParameter))
            {
                clickedElement.TapCommand.Execute(clickedElement.TapCommandParameter);
            }
        }

        void Handle_DoubleTap(object sender, EventArgs e)
        {
            var clickedElement = ExtendedElement;
            if (clickedElement != null && clickedElement.IsEnabled && clickedElement.DoubleTapCommand != null
                && clickedElement.DoubleTapCommand.CanExecute(clickedElement.DoubleTapCommandParameter))
            {
                clickedElement.DoubleTapCommand.Execute(clickedElement.DoubleTapCommandParameter);
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Text changes go to the base first so the native text is updated, and then gravity is
            // reapplied.
            if (e.PropertyName == Label.TextProperty.PropertyName)
            {
                base.OnElementPropertyChanged(sender, e);
                UpdateGravity();
            }
            else if (e.PropertyName == ExtendedLabel.TapCommandProperty.PropertyName)
            {
                // Only the subscription changes here; the base renderer never sees this property
                // change.
                UpdateTapListener();
            }
            else if (e.PropertyName == ExtendedLabel.DoubleTapCommandProperty.PropertyName)
            {
                UpdateDoubleTapListener();
            }
            else
            {
                base.OnElementPropertyChanged(sender, e);
            }
        }

        private void UpdateGravity()
        {
            // The two axis flags from the helper conversions are combined with a bitwise OR, and a
            // layout is requested so the new alignment takes effect.
            Control.Gravity = Element.HorizontalTextAlignment.ToHorizontalGravityFlags()
                | Element.VerticalTextAlignment.ToVerticalGravityFlags();
            RequestLayout();
        }

        protected override void Dispose(bool disposing)
        {
            // The null check means a renderer that never got an element, or one disposed a second
            // time, skips this block. Removing a handler that was never added has no effect, so
            // both handlers are removed without checking the flags.
            if (disposing && _tapListener != null)
            {
                Control.SetOnTouchListener(null);
                _tapListener.Tap -= Handle_Tap;
                _tapListener.DoubleTap -= Handle_DoubleTap;
                _tapListener = null;
            }

            base.Dispose(disposing);
        }

        public override void ChildDrawableStateChanged(Android.Views.View child)
        {
            base.ChildDrawableStateChanged(child);

            // Assigning the current text back to the view makes the TextView process its text
            // again after a child's drawable state changes.
            if (ExtendedElement.FixAndroidShift)
            {
                Control.Text = Control.Text;
            }
        }
    }
}
