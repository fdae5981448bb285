using System;
using Android.Content;
using Android.Views;

namespace PelnoRio.Droid.Helpers
{
    /// <summary>
    /// Tells single from double taps on a view: a tap is reported once no second tap follows
    /// within the system's double-tap timeout; a second tap within it is reported as a double tap
    /// instead. A press held past the long-press timeout is no tap. Touches are not consumed
    /// beyond the gesture, so the view still sees them.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class DoubleTapTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        private readonly Context _context;
        private long _lastTapUpTime = -1;
        private int _pendingTap;

        public DoubleTapTouchListener(Context context)
        {
            _context = context;
        }

        public event EventHandler Tap;
        public event EventHandler DoubleTap;

        public bool OnTouch(View v, MotionEvent e)
        {
            if (e.Action != MotionEventActions.Up || e.EventTime - e.DownTime > ViewConfiguration.LongPressTimeout)
                return false;

            if (_lastTapUpTime >= 0 && e.EventTime - _lastTapUpTime <= ViewConfiguration.DoubleTapTimeout)
            {
                // The pending single tap is dropped: this pair is one double tap.
                _pendingTap++;
                _lastTapUpTime = -1;
                DoubleTap?.Invoke(this, EventArgs.Empty);
                return true;
            }

            _lastTapUpTime = e.EventTime;
            var tap = ++_pendingTap;
            v.PostDelayed(() =>
            {
                if (tap == _pendingTap)
                {
                    _lastTapUpTime = -1;
                    Tap?.Invoke(this, EventArgs.Empty);
                }
            }, ViewConfiguration.DoubleTapTimeout);
            return true;
        }
    }
}
