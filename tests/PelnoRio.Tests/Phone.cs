using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Runtime;
using MvvmCross.Platforms.Android.Core;
using PelnoRio.Droid;
using Xamarin.Essentials.Implementation;
using Xamarin.Forms;

namespace PelnoRio.Tests
{
    /// <summary>
    /// Starts the whole app as Android does (MainApplication, FormsActivity through its
    /// lifecycle, so Setup runs), on the host stand-in, in a data folder of its own.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private readonly string _home = Environment.GetEnvironmentVariable("HOME");
        private readonly Instrumentation _instrumentation = new Instrumentation();

        public string DataFolder { get; } = Directory.CreateTempSubdirectory("pelnorio").FullName;
        public FormsActivity Activity { get; private set; }

        public Phone(string server = null)
        {
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            if (server != null)
                new PreferencesImplementation().Set("PelnoRio.v1.ServicesBaseURL", server);
            MvxAndroidSetupSingleton.ClearSingleton();
            _instrumentation.CallApplicationOnCreate(new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
            Activity = new FormsActivity();
            _instrumentation.CallActivityOnCreate(Activity, null);
            _instrumentation.CallActivityOnStart(Activity);
            _instrumentation.CallActivityOnResume(Activity);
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

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", _home);
            Directory.Delete(DataFolder, true);
        }
    }
}
