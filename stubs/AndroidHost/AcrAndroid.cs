// Stand-in for Acr.UserDialogs' Android part (UserDialogsImpl, the dialog builders and the AppCompat
// dialog fragment base). Each dialog is built as an Android dialog on the top activity and shown on
// the main thread; the window service (Android.Views.WindowManager) is where the host sees and
// answers it. The tasks complete with the answer, or with the cancel answer when the dialog closes
// without one.
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs.Fragments;
using Android.App;
using Android.Content;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace Acr.UserDialogs.Builders
{
    public interface IAlertDialogBuilder<in TConfig>
    {
        Dialog Build(AppCompatActivity activity, TConfig config);
        Dialog Build(Activity activity, TConfig config);
    }
}

namespace Acr.UserDialogs.Fragments
{
    public abstract class AbstractAppCompatDialogFragment<T> : AppCompatDialogFragment where T : class
    {
        public T Config { get; set; }

        protected AppCompatActivity AppCompatActivity => (AppCompatActivity)Activity;

        public override Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState)
        {
            var dialog = CreateDialog(Config);
            dialog.KeyPress += OnKeyPress;
            return dialog;
        }

        protected virtual void OnKeyPress(object sender, DialogKeyEventArgs args) { }

        protected abstract Dialog CreateDialog(T config);
    }
}

namespace Acr.UserDialogs
{
    public class UserDialogsImpl : IUserDialogs
    {
        private IProgressDialog _loading;

        public UserDialogsImpl(Func<Activity> getTopActivity) => TopActivityFunc = getTopActivity;

        protected Func<Activity> TopActivityFunc { get; }

        private Activity TopActivity => TopActivityFunc() ?? throw new InvalidOperationException("No activity is shown to show a dialog on");

        public IDisposable Toast(ToastConfig config)
        {
            var toast = Android.Widget.Toast.MakeText(TopActivityFunc() ?? Application.Context, config.Message,
                config.Duration > TimeSpan.FromSeconds(2.75) ? ToastLength.Long : ToastLength.Short);
            toast.Show();
            return new Disposable(toast.Cancel);
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            _ = AlertAsync(message, title, okText);
            // Disposing this handle does nothing in this stub, whereas in Acr.UserDialogs the
            // handle Alert returns dismisses the alert.
            return new Disposable(() => { });
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
            => AlertAsync(new AlertConfig { Message = message, Title = title, OkText = okText ?? "OK" });

        public Task AlertAsync(AlertConfig config) => Ask<bool>((a, done) => new Android.App.AlertDialog.Builder(a)
            .SetTitle(config.Title).SetMessage(config.Message).SetPositiveButton(config.OkText, (s, e) => done(true)).Create(), true);

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
            => Ask<bool>((a, done) => new Android.App.AlertDialog.Builder(a).SetTitle(title).SetMessage(message)
                .SetPositiveButton(okText ?? "OK", (s, e) => done(true)).SetNegativeButton(cancelText ?? "Cancel", (s, e) => done(false)).Create(), false);

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
            => Ask<string>((a, done) => new Android.App.AlertDialog.Builder(a).SetTitle(title)
                .SetItems(buttons, (s, e) => done(buttons[e.Which]))
                .SetPositiveButton(destructive, (s, e) => done(destructive))
                .SetNegativeButton(cancel, (s, e) => done(cancel)).Create(), cancel, cancelToken);

        public Task<PromptResult> PromptAsync(PromptConfig config)
        {
            EditText input = null;
            return Ask<PromptResult>((a, done) =>
            {
                input = new EditText(a) { Text = config.Text, Hint = config.Placeholder };
                return new Android.App.AlertDialog.Builder(a).SetTitle(config.Title).SetMessage(config.Message).SetView(input)
                    .SetPositiveButton(config.OkText, (s, e) => done(new PromptResult(true, input.Text)))
                    .SetNegativeButton(config.CancelText, (s, e) => done(new PromptResult(false, input.Text))).Create();
            }, new PromptResult(false, config.Text));
        }

        public Task<DatePromptResult> DatePromptAsync(DatePromptConfig config)
        {
            var date = config.SelectedDate ?? DateTime.Now;
            return Ask<DatePromptResult>((a, done) =>
            {
                var dialog = new DatePickerDialog(a, (s, e) => done(new DatePromptResult(true, e.Date)), date.Year, date.Month - 1, date.Day);
                dialog.SetTitle(config.Title);
                return dialog;
            }, new DatePromptResult(false, date));
        }

        public Task<TimePromptResult> TimePromptAsync(TimePromptConfig config)
        {
            var time = config.SelectedTime ?? DateTime.Now.TimeOfDay;
            return Ask<TimePromptResult>((a, done) =>
            {
                var dialog = new TimePickerDialog(a, (s, e) => done(new TimePromptResult(true, new TimeSpan(e.HourOfDay, e.Minute, 0))), time.Hours, time.Minutes, true);
                dialog.SetTitle(config.Title);
                return dialog;
            }, new TimePromptResult(false, time));
        }

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null)
        {
            var activity = TopActivity;
            var shown = Show(activity, () =>
            {
                var dialog = new ProgressDialog(activity) { Message = title };
                dialog.SetCancelable(false);
                if (onCancel != null)
                    dialog.SetButton(DialogButtonType.Negative, cancelText ?? "Cancel", (s, e) => onCancel());
                return dialog;
            });
            return new Disposable(shown.Dispose);
        }

        public void ShowLoading(string title = null)
        {
            _loading?.Dispose();
            _loading = Loading(title);
        }

        public void HideLoading()
        {
            _loading?.Dispose();
            _loading = null;
        }

        // Builds and shows the dialog on the main thread; disposing the result closes it.
        protected virtual IDisposable Show(Activity activity, Func<Dialog> dialogBuilder)
        {
            Dialog dialog = null;
            var closed = false;
            activity.RunOnUiThread(() =>
            {
                if (closed)
                    return;
                dialog = dialogBuilder();
                dialog.Show();
            });
            return new Disposable(() => activity.RunOnUiThread(() =>
            {
                closed = true;
                dialog?.Dismiss();
            }));
        }

        protected virtual IDisposable ShowDialog<TFragment, TConfig>(AppCompatActivity activity, TConfig config)
            where TFragment : AbstractAppCompatDialogFragment<TConfig>, new() where TConfig : class
        {
            var fragment = new TFragment { Config = config };
            activity.RunOnUiThread(() => fragment.Show(activity.SupportFragmentManager, typeof(TConfig).Name));
            return new Disposable(() => activity.RunOnUiThread(fragment.Dismiss));
        }

        // Shows the dialog build makes; its answer, or the cancel answer when it closes without one
        // (or the token is cancelled), completes the task.
        private Task<T> Ask<T>(Func<Activity, Action<T>, Dialog> build, T cancelAnswer, CancellationToken? cancelToken = null)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            var activity = TopActivity;
            var shown = Show(activity, () =>
            {
                var dialog = build(activity, answer => tcs.TrySetResult(answer));
                dialog.DismissEvent += (s, e) => tcs.TrySetResult(cancelAnswer);
                return dialog;
            });
            cancelToken?.Register(() =>
            {
                shown.Dispose();
                tcs.TrySetResult(cancelAnswer);
            });
            return tcs.Task;
        }

        private sealed class Disposable : IProgressDialog
        {
            private Action _dispose;
            public Disposable(Action dispose) => _dispose = dispose;
            public void Dispose() => Interlocked.Exchange(ref _dispose, null)?.Invoke();
        }
    }
}
