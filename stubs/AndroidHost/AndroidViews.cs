// Stand-in for Mono.Android's views and widgets (Android.Views, Android.Widget, Android.Resource):
// a view tree with parents, attach/detach, layout, touch, long click and drag dispatch, and the
// window that holds an activity's content. Nothing is drawn; the host drives touches and drops
// through the public Dispatch... methods, as Android's input system does.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android
{
    public static class Resource
    {
        public static class Attribute
        {
            public const int ProgressBarStyleHorizontal = 0x01010078;
        }
    }
}

namespace Android.Views
{
    public interface IViewParent : Android.Runtime.IJavaObject
    {
        IViewParent Parent { get; }
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public class View : Java.Lang.Object
    {
        private IOnTouchListener _touchListener;
        private ViewTreeObserver _observer;

        public View(Context context) => Context = context;

        public Context Context { get; }
        public IViewParent Parent { get; internal set; }
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Enabled { get; set; } = true;
        public ViewStates Visibility { get; set; }
        public ColorStateList BackgroundTintList { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public bool IsAttachedToWindow { get; private set; }
        public bool IsLayoutRequested { get; private set; } = true;

        public View RootView => Parent is View parent ? parent.RootView : this;

        // One observer per view tree, as the tree's window has.
        public ViewTreeObserver ViewTreeObserver => RootView == this ? _observer ??= new ViewTreeObserver() : RootView.ViewTreeObserver;

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<DragEventArgs> Drag;

        public void SetOnTouchListener(IOnTouchListener listener) => _touchListener = listener;

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Enabled && _touchListener != null && _touchListener.OnTouch(this, e))
                return true;
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // LongClickable plays no part here and no long-press timer runs, so a view that is
            // only long-clickable gets nothing; Android handles both and fires LongClick after the
            // press timeout, while here the host calls PerformLongClick.
            if (!Clickable)
                return false;
            if (e.Action == MotionEventActions.Up && Enabled)
                PerformClick();
            return true;
        }

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public bool PerformLongClick()
        {
            var args = new LongClickEventArgs(true);
            LongClick?.Invoke(this, args);
            return LongClick != null && args.Handled;
        }

        public bool DispatchDragEvent(DragEvent e)
        {
            var args = new DragEventArgs(e);
            Drag?.Invoke(this, args);
            return Drag != null && args.Handled;
        }

        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != Left || t != Top || r - l != Width || b - t != Height;
            (Left, Top, Width, Height) = (l, t, r - l, b - t);
            IsLayoutRequested = false;
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        /// <summary>
        /// This only marks the view and its ancestors and schedules no layout pass, as Android
        /// would, so the flag stays set until Layout is called (Window.Show lays out the decor).
        /// </summary>
        public virtual void RequestLayout()
        {
            IsLayoutRequested = true;
            (Parent as View)?.RequestLayout();
        }

        public bool Post(Action action)
        {
            App.Application.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            App.Application.Post(action, delayMillis);
            return true;
        }

        // The window of a view that is shown fills the screen less the status bar.
        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            if (!IsAttachedToWindow)
                return;
            var res = Resources.System;
            outRect.Set(0, res.Dimensions["status_bar_height"], res.DisplayMetrics.WidthPixels, res.DisplayMetrics.HeightPixels);
        }

        protected virtual void OnAttachedToWindow() { }
        protected virtual void OnDetachedFromWindow() { }

        internal virtual void DispatchAttached(bool attached)
        {
            if (IsAttachedToWindow == attached)
                return;
            IsAttachedToWindow = attached;
            if (attached)
                OnAttachedToWindow();
            else
                OnDetachedFromWindow();
        }

        public interface IOnTouchListener : Android.Runtime.IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) => Handled = handled;
            public bool Handled { get; set; }
        }

        public class DragEventArgs : EventArgs
        {
            public DragEventArgs(DragEvent e) => Event = e;
            public DragEvent Event { get; }
            public bool Handled { get; set; } = true;
        }
    }

    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public abstract class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context) : base(context) { }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        /// <summary>
        /// The flag is only recorded: ViewGroup does not route touches to its children, as
        /// Android's does by hit-testing, so the host dispatches to the target view itself.
        /// </summary>
        public bool DisallowInterceptTouchEvent { get; private set; }

        public virtual void AddView(View child)
        {
            // Android throws IllegalStateException with this message; here it is
            // InvalidOperationException.
            if (child.Parent != null)
                throw new InvalidOperationException("The specified child already has a parent.");
            _children.Add(child);
            child.Parent = this;
            child.DispatchAttached(IsAttachedToWindow);
            RequestLayout();
        }

        public virtual void RemoveView(View child)
        {
            if (!_children.Remove(child))
                return;
            child.DispatchAttached(false);
            child.Parent = null;
            RequestLayout();
        }

        protected abstract override void OnLayout(bool changed, int l, int t, int r, int b);

        public virtual void ChildDrawableStateChanged(View child) { }

        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            DisallowInterceptTouchEvent = disallowIntercept;
            Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }

        internal override void DispatchAttached(bool attached)
        {
            // Children are attached after and detached before their parent, as Android does.
            if (attached)
                base.DispatchAttached(true);
            foreach (var child in _children.ToList())
                child.DispatchAttached(attached);
            if (!attached)
                base.DispatchAttached(false);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public event EventHandler GlobalLayout;

        // Called by the window after a layout pass.
        public void DispatchOnGlobalLayout() => GlobalLayout?.Invoke(this, EventArgs.Empty);
    }

    // An activity's window: its decor view holds the content view. The window is shown (its views
    // attached) once the activity has first resumed, and taken away when it is destroyed.
    public class Window : Java.Lang.Object
    {
        public View DecorView { get; private set; }
        public bool IsVisible { get; private set; }

        public void SetContentView(View view)
        {
            DecorView?.DispatchAttached(false);
            // The content view itself becomes the decor, whereas Android wraps it in a decor view
            // of its own.
            DecorView = view;
            if (IsVisible)
                Show();
        }

        internal void SetVisible(bool visible)
        {
            if (IsVisible == visible)
                return;
            IsVisible = visible;
            if (visible)
                Show();
            else
                DecorView?.DispatchAttached(false);
        }

        private void Show()
        {
            if (DecorView == null)
                return;
            DecorView.DispatchAttached(true);
            var metrics = Resources.System.DisplayMetrics;
            DecorView.Layout(0, 0, metrics.WidthPixels, metrics.HeightPixels);
            DecorView.ViewTreeObserver.DispatchOnGlobalLayout();
        }
    }

    public interface IWindowManager : Android.Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    // The window service: the display, and the windows shown over the activities (dialogs and
    // toasts). The host watches Changed to show them.
    public class WindowManager : Java.Lang.Object, IWindowManager
    {
        private readonly List<App.Dialog> _dialogs = new List<App.Dialog>();
        private readonly List<Widget.Toast> _toasts = new List<Widget.Toast>();

        public Display DefaultDisplay { get; } = new Display();

        public static WindowManager Instance => (WindowManager)App.Application.Context?.GetSystemService(Context.WindowService) ?? s_fallback;
        private static readonly WindowManager s_fallback = new WindowManager();

        public event EventHandler Changed;

        // The dialogs showing, the last shown on top (last).
        public IReadOnlyList<App.Dialog> Dialogs { get { lock (_dialogs) return _dialogs.ToList(); } }

        // The toasts shown and not yet taken by the host.
        public IReadOnlyList<Widget.Toast> TakeToasts()
        {
            lock (_dialogs)
            {
                var toasts = _toasts.ToList();
                _toasts.Clear();
                return toasts;
            }
        }

        internal void Add(App.Dialog dialog) => Update(() => _dialogs.Add(dialog));
        internal void Remove(App.Dialog dialog) => Update(() => _dialogs.Remove(dialog));
        internal void Add(Widget.Toast toast) => Update(() => _toasts.Add(toast));
        internal void Remove(Widget.Toast toast) => Update(() => _toasts.Remove(toast));

        private void Update(Action change)
        {
            lock (_dialogs)
                change();
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(Util.DisplayMetrics outMetrics) => outMetrics.CopyFrom(Resources.System.DisplayMetrics);

        public void GetRealSize(Graphics.Point outSize)
        {
            outSize.X = Resources.System.RealWidthPixels;
            outSize.Y = Resources.System.RealHeightPixels;
        }
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public class MotionEvent : Java.Lang.Object
    {
        private MotionEvent() { }

        public MotionEventActions Action { get; private set; }
        public float X { get; private set; }
        public float Y { get; private set; }
        /// <summary>
        /// Raw coordinates equal the view-relative ones here, whereas on Android RawX and RawY are
        /// screen coordinates.
        /// </summary>
        public float RawX => X;
        public float RawY => Y;
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }

        /// <summary>
        /// Each call makes a new event and drops metaState, whereas Android takes events from a
        /// recycled pool.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, X = x, Y = y };
    }

    public static class ViewConfiguration
    {
        public static int DoubleTapTimeout => 300;
        public static int LongPressTimeout => 400;
    }

    public enum DragAction { Started = 1, Location = 2, Drop = 3, Ended = 4, Entered = 5, Exited = 6 }

    public class DragEvent : Java.Lang.Object
    {
        public DragEvent(DragAction action, ClipData clipData)
        {
            Action = action;
            ClipData = clipData;
        }

        public DragAction Action { get; }
        public ClipData ClipData { get; }
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, Top = 0x30, Bottom = 0x50, Left = 0x03, Right = 0x05, CenterVertical = 0x10,
        CenterHorizontal = 0x01, Center = 0x11, Start = 0x800003, End = 0x800005,
    }

    public enum TextAlignment { Inherit = 0, Gravity = 1, TextStart = 2, TextEnd = 3, Center = 4, ViewStart = 5, ViewEnd = 6 }

    public enum Keycode { Back = 4, Enter = 66 }

    public enum KeyEventActions { Down = 0, Up = 1 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }
}

namespace Android.Views.InputMethods { internal static class NamespaceMarker { } }

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public string Text { get; set; }
        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public Android.Net.Uri ImageUri { get; private set; }

        public void SetImageURI(Android.Net.Uri uri) => ImageUri = uri;
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context) => Style = defStyleAttr;

        public int Style { get; }
        public bool Indeterminate { get; set; }
        public ColorStateList IndeterminateTintList { get; set; }
        public ColorStateList ProgressBackgroundTintList { get; set; }
        public Drawable IndeterminateDrawable { get; } = new Drawable();
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }

        // Every child fills the frame.
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // LayoutParameters, Gravity and Visibility are ignored, so a Gone child is laid out
            // too; Android skips Gone children and places the rest by measured size and gravity.
            for (var i = 0; i < ChildCount; i++)
                GetChildAt(i).Layout(0, 0, r - l, b - t);
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class ListView : FrameLayout
    {
        public ListView(Context context) : base(context) { }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    // A short message shown over the app; Show hands it to the window service.
    public class Toast : Java.Lang.Object
    {
        private Toast(Context context, string text, ToastLength duration)
        {
            Context = context;
            Text = text;
            Duration = duration;
        }

        public Context Context { get; }
        public string Text { get; }
        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text, duration);

        /// <summary>
        /// The toast stays with the window service until the host takes it or Cancel runs, and
        /// Duration is only stored, whereas Android hides a toast by itself when its time runs out.
        /// </summary>
        public void Show() => WindowManager.Instance.Add(this);
        public void Cancel() => WindowManager.Instance.Remove(this);
    }
}
