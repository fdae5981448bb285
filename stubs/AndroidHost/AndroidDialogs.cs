// Stand-in for Mono.Android's dialogs (Android.App.Dialog, AlertDialog, ProgressDialog, the date
// and time picker dialogs). Show and Dismiss hand the dialog to the window service
// (Android.Views.WindowManager), where the host sees it; the host answers it as a user would,
// with Press (a button or list item by its text), Cancel, or DispatchKeyEvent (the Back key).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context, int themeResId = 0)
        {
            Context = context;
            ThemeResId = themeResId;
        }

        public Context Context { get; }
        public int ThemeResId { get; }
        public string Title { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public bool IsShowing { get; private set; }

        public event EventHandler<DialogKeyEventArgs> KeyPress;
        public event EventHandler CancelEvent;
        public event EventHandler DismissEvent;

        public void SetTitle(string title) => Title = title;
        public void SetCancelable(bool flag) => Cancelable = flag;

        public virtual void Show()
        {
            if (IsShowing)
                return;
            IsShowing = true;
            WindowManager.Instance.Add(this);
        }

        public void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            WindowManager.Instance.Remove(this);
            // DismissEvent is raised at once, inside Dismiss, whereas Android delivers the dismiss
            // listener through a message posted to the dialog's handler, so there it runs later.
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Cancel()
        {
            // CancelEvent is also raised at once, where Android posts the cancel message and the
            // listener runs later.
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        // A key press goes to the KeyPress handlers first; an unhandled Back cancels a cancelable dialog.
        public bool DispatchKeyEvent(KeyEvent e)
        {
            var args = new DialogKeyEventArgs(e.KeyCode, e);
            KeyPress?.Invoke(this, args);
            if (!args.Handled && e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up && Cancelable)
            {
                Cancel();
                return true;
            }
            return args.Handled;
        }
    }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public class AlertDialog : Dialog
    {
        private readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons =
            new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();
        private EventHandler<DialogClickEventArgs> _itemHandler;

        public AlertDialog(Context context, int themeResId = 0) : base(context, themeResId) { }

        public string Message { get; set; }
        public IReadOnlyList<string> Items { get; private set; } = Array.Empty<string>();
        public View View { get; set; }

        // The texts the user can press: list items first, then the positive, negative and neutral buttons.
        public IEnumerable<string> Choices => Items.Concat(
            new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral }
                .Where(_buttons.ContainsKey).Select(b => _buttons[b].Text));

        public void SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            if (text != null)
                _buttons[which] = (text, handler);
        }

        public void SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
        {
            Items = items ?? Array.Empty<string>();
            _itemHandler = handler;
        }

        // A list item (which >= 0) or a button (DialogButtonType); the dialog closes after it, as Android does.
        public void Click(int which)
        {
            var handler = which >= 0 ? _itemHandler : _buttons.TryGetValue((DialogButtonType)which, out var b) ? b.Handler : null;
            handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        public bool Press(string text)
        {
            var item = Items.ToList().IndexOf(text);
            if (item >= 0)
            {
                Click(item);
                return true;
            }
            foreach (var button in _buttons.Where(b => b.Value.Text == text))
            {
                Click((int)button.Key);
                return true;
            }
            return false;
        }

        public class Builder
        {
            private readonly AlertDialog _dialog;

            public Builder(Context context) : this(context, 0) { }
            public Builder(Context context, int themeResId) => _dialog = NewDialog(context, themeResId);

            protected virtual AlertDialog NewDialog(Context context, int themeResId) => new AlertDialog(context, themeResId);

            public Builder SetTitle(string title) { _dialog.SetTitle(title); return this; }
            public Builder SetMessage(string message) { _dialog.Message = message; return this; }
            public Builder SetCancelable(bool cancelable) { _dialog.SetCancelable(cancelable); return this; }
            public Builder SetView(View view) { _dialog.View = view; return this; }
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { _dialog.SetItems(items, handler); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, text, handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Negative, text, handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Neutral, text, handler);

            private Builder Button(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.SetButton(which, text, handler);
                return this;
            }

            /// <summary>
            /// Create and Show hand back the same dialog object on every call, so setters called
            /// after Create still change it, whereas Android's Builder makes a new dialog each time
            /// create runs.
            /// </summary>
            public AlertDialog Create() => _dialog;

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }
        }
    }

    // A loading message; it has buttons only when the app adds one (a cancel).
    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public bool Indeterminate { get; set; } = true;
    }

    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            UpdateDate(year, monthOfYear, dayOfMonth);
            SetButton(DialogButtonType.Positive, "OK", (s, e) => callBack?.Invoke(this, new DateSetEventArgs(Date)));
            SetButton(DialogButtonType.Negative, "Cancel", (s, e) => Cancel());
        }

        public DateTime Date { get; private set; }

        // monthOfYear counts from 0, as Android's does.
        public void UpdateDate(int year, int monthOfYear, int dayOfMonth) => Date = new DateTime(year, monthOfYear + 1, dayOfMonth);

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) => Date = date;
            public DateTime Date { get; }
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            UpdateTime(hourOfDay, minute);
            Is24HourView = is24HourView;
            SetButton(DialogButtonType.Positive, "OK", (s, e) => callBack?.Invoke(this, new TimeSetEventArgs(HourOfDay, Minute)));
            SetButton(DialogButtonType.Negative, "Cancel", (s, e) => Cancel());
        }

        public int HourOfDay { get; private set; }
        public int Minute { get; private set; }
        public bool Is24HourView { get; }

        public void UpdateTime(int hourOfDay, int minute) => (HourOfDay, Minute) = (hourOfDay, minute);

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute) => (HourOfDay, Minute) = (hourOfDay, minute);
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }
}
