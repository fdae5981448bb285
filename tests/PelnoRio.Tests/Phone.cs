using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Runtime;
using MvvmCross.Platforms.Android.Core;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models.API;
using PelnoRio.Droid;
using Xamarin.Essentials.Implementation;
using Xamarin.Forms;

namespace PelnoRio.Tests
{
    /// <summary>
    /// Starts the whole app as Android does (MainApplication, FormsActivity through its
    /// lifecycle, so Setup runs), on the host stand-in, in a data folder of its own. The test's
    /// thread is the phone's main thread: work posted to it (awaits begun there, Forms'
    /// BeginInvokeOnMainThread) runs when the phone starts and while the test waits in Until.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private readonly string _home = Environment.GetEnvironmentVariable("HOME");
        private readonly SynchronizationContext _testContext = SynchronizationContext.Current;
        private readonly MainLoop _mainLoop = new MainLoop();
        private readonly Instrumentation _instrumentation = new Instrumentation();

        public string DataFolder { get; } = Directory.CreateTempSubdirectory("pelnorio").FullName;
        public FormsActivity Activity { get; private set; }

        /// <summary>
        /// With signedIn, a session is stored first as a successful sign-in of max on DEMO at the
        /// server would leave it, and the activity is not started, so the Forms app's start does
        /// not revalidate it against the licence server, which refuses.
        /// </summary>
        public Phone(string server = null, bool signedIn = false)
        {
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            SynchronizationContext.SetSynchronizationContext(_mainLoop);
            Android.App.Application.SynchronizationContext = _mainLoop;
            var preferences = new PreferencesImplementation();
            if (server != null)
                preferences.Set("PelnoRio.v1.ServicesBaseURL", server);
            if (signedIn)
            {
                var settings = new SettingsAdapter(preferences, new InMemorySettings());
                var answer = new LoginResponseModel { Data = new LoginResponseModel.DataModel { AdrNr = 4711, Username = "max", Prename = "Max", Name = "Muster", DblibWebSrvcURI = server, Domains = new[] { new LoginResponseModel.DomainModel { Name = "DEMO" } } } };
                settings.SaveUserInformation("max", "Werkstatt-24", answer, answer.Data.Domains[0], new UsergroupResponseModel { Data = new UsergroupResponseModel.DataModel { ValueText = "Werkstatt" } });
                settings.SaveLicenseInformation(new LicenseModel(true, true, true, true));
            }
            MvxAndroidSetupSingleton.ClearSingleton();
            _instrumentation.CallApplicationOnCreate(new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
            Activity = new FormsActivity();
            _instrumentation.CallActivityOnCreate(Activity, null);
            if (!signedIn)
                _instrumentation.CallActivityOnStart(Activity);
            _instrumentation.CallActivityOnResume(Activity);
            _mainLoop.RunPending();
        }

        /// <summary>
        /// Runs the main thread's work until probe gives a value (not null, not false), for up to
        /// ten seconds, and returns that value.
        /// </summary>
        public T Until<T>(Func<T> probe)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (true)
            {
                _mainLoop.RunPending();
                var value = probe();
                if (value != null && !Equals(value, false))
                    return value;
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException("The phone did not get there in ten seconds.");
                Thread.Sleep(10);
            }
        }

        /// <summary>The page on top: the last modal page, else the main page's current page.</summary>
        public Page Shown
        {
            get
            {
                var page = Xamarin.Forms.Application.Current.MainPage;
                page = page.Navigation.ModalStack.LastOrDefault() ?? page;
                while (true)
                {
                    switch (page)
                    {
                        case NavigationPage navigation: page = navigation.CurrentPage; break;
                        case MasterDetailPage masterDetail: page = masterDetail.IsPresented ? masterDetail.Master : masterDetail.Detail; break;
                        default: return page;
                    }
                }
            }
        }

        /// <summary>The texts of the labels, fields and buttons below root, in tree order.</summary>
        public static List<string> Texts(Element root) => Descendants(root)
            .Select(element => element switch
            {
                Label label => label.Text ?? label.FormattedText?.ToString(),
                InputView input => input.Text,
                Button button => button.Text,
                _ => null,
            })
            .Where(text => text != null)
            .ToList();

        public static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(child => Descendants(child).Prepend(child));

        /// <summary>The toasts shown since the last call, and the dialogs showing, topmost last.</summary>
        public static List<string> TakeToasts() => Android.Views.WindowManager.Instance.TakeToasts().Select(toast => toast.Text).ToList();

        public static IReadOnlyList<Android.App.Dialog> Dialogs => Android.Views.WindowManager.Instance.Dialogs;

        /// <summary>
        /// Dialogs left open are dismissed, so the next phone starts without them; files still
        /// being written by the app's background work may keep the folder a moment longer.
        /// </summary>
        public void Dispose()
        {
            foreach (var dialog in Dialogs)
                dialog.Dismiss();
            Android.App.Application.SynchronizationContext = null;
            SynchronizationContext.SetSynchronizationContext(_testContext);
            Environment.SetEnvironmentVariable("HOME", _home);
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    Directory.Delete(DataFolder, true);
                    return;
                }
                catch (IOException) when (attempt < 20)
                {
                    Thread.Sleep(50);
                }
            }
        }

        private sealed class MainLoop : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback Work, object State)> _queue = new();

            public override void Post(SendOrPostCallback work, object state) => _queue.Enqueue((work, state));

            public void RunPending()
            {
                while (_queue.TryDequeue(out var next))
                    next.Work(next.State);
            }
        }
    }
}
