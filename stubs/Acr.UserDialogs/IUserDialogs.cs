// Stand-in for Acr.UserDialogs (not served here): the dialog interface the app asks through
// (IExtendedUserDialogs derives from it). The phone shows and answers the dialogs, so only the
// contract lives here; the Device stand-in supplies the implementation and sets UserDialogs.Instance.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Toast(ToastConfig config);

        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null);
        Task AlertAsync(AlertConfig config);

        /// <summary>Answers the text of the chosen button, the cancel text, or the destructive text.</summary>
        Task<string> ActionSheetAsync(string title, string cancel, string destructive,
            CancellationToken? cancelToken = null, params string[] buttons);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);

        Task<PromptResult> PromptAsync(PromptConfig config);
        Task<DatePromptResult> DatePromptAsync(DatePromptConfig config);
        Task<TimePromptResult> TimePromptAsync(TimePromptConfig config);

        /// <summary>Shows a loading dialog until the returned handle is disposed; onCancel runs if the user cancels it.</summary>
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null);
        void ShowLoading(string title = null);
        void HideLoading();
    }

    /// <summary>A shown loading dialog; disposing it hides it.</summary>
    public interface IProgressDialog : IDisposable
    {
    }

    /// <summary>The process-wide dialogs, set by the host that can show them.</summary>
    public static class UserDialogs
    {
        private static IUserDialogs _instance;

        /// <summary>The host application passed to <see cref="Init"/> (the Android Application on the phone).</summary>
        public static object Application { get; private set; }

        public static void Init(object application)
        {
            Application = application ?? throw new ArgumentNullException(nameof(application));
        }

        public static IUserDialogs Instance
        {
            get => _instance ?? throw new InvalidOperationException(
                "UserDialogs.Instance is not set: the host that shows dialogs must set it.");
            set => _instance = value;
        }
    }
}
