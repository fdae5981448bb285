using System;
using System.IO;
using System.Linq;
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
    /// lifecycle, so Setup runs), on the host stand-in, in a data folder of its own.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private readonly string _home = Environment.GetEnvironmentVariable("HOME");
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
