/*
 * Sets up the MvvmCross application: it registers the Google static-map URI builder and all core
 * services in the IoC container, then picks the first screen from the user's authentication state.
 * Most registrations are lazy singletons, so nothing is built until something resolves it. The
 * auth check at the end is the first such resolve, so the registrations must come before it. The
 * same namespace holds an app-start wrapper that navigates only once, plus command wrappers whose
 * can-execute check always returns true.
 */
using System;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Localization;
using PelnoRio.Core.Services.API;
using PelnoRio.Core.Services.Documents;
using PelnoRio.Core.Services.Geolocation;
using PelnoRio.Core.Services.History;
using PelnoRio.Core.Services.Machines;
using PelnoRio.Core.Services.Maintenance;
using PelnoRio.Core.Services.Pickers;
using PelnoRio.Core.Services.Reports;
using PelnoRio.Core.Services.Storage;
using PelnoRio.Core.Services.Trackers;
using PelnoRio.Core.Services.UserAuth;
using PelnoRio.Core.ViewModels;
using PelnoRio.Core.ViewModels.Main;
using PelnoRio.Core.ViewModels.UserAuth;
using Seldenor.PasswordAutofill.Core;
using Seldenor.HttpClient.Extensions.Core;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;

namespace PelnoRio.Core
{
    [Preserve(AllMembers = true)]
    public class App : MvxApplication
    {
        /// <summary>
        /// Captured by the factory registered in Initialize when each builder is constructed, so
        /// changing this static field later only affects builders resolved after the change.
        /// </summary>
        public static string GoogleMapsApiKey = @"YOUR_GOOGLE_MAPS_API_KEY";

        /// <summary>
        /// These properties resolve from the container on every access and cache nothing; the
        /// user-auth and settings ones resolve only after Initialize has registered them.
        /// </summary>
        private IExceptionReporterAdapter ExceptionReporterAdapter => Mvx.IoCProvider.Resolve<IExceptionReporterAdapter>();

        private IUserAuthService UserAuthService => Mvx.IoCProvider.Resolve<IUserAuthService>();
        
        private ISettingsAdapter SettingsAdapter => Mvx.IoCProvider.Resolve<ISettingsAdapter>();
        
        public override void Initialize()
        {
            // Registered as a factory rather than a singleton, so each resolve constructs a new
            // builder around the current GoogleMapsApiKey value.
            Mvx.IoCProvider.RegisterType(() => new GoogleStaticMapUriBuilder(GoogleMapsApiKey));

            //Configure IoC
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPreferences, PreferencesImplementation>();
            // Every LazyConstructAndRegisterSingleton call records only the mapping; the
            // implementation is constructed on first resolve and that one instance is then shared.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IConnectivity, ConnectivityImplementation>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPermissions, PermissionsImplementation>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IGeocoding, GeocodingImplementation>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IInMemorySettings, InMemorySettings>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISettingsAdapter, SettingsAdapter>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISeldenorUriBuilder, SeldenorUriBuilder>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISQLiteDatabase, SQLiteDatabase>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDeviceInfo, DeviceInfoImplementation>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppInfo, AppInfoImplementation>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IJsonConverterService, JsonConverterService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IHttpClientService, HttpClientService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IApiService, ApiService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILicenseValidationService, LicenseValidationService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISeldenorBackendConfigurationProvider, SeldenorBackendConfigurationProvider>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISeldenorWebApiClientIdProvider, SeldenorWebApiClientIdProvider>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISeldenorDomainService, SeldenorDomainService>();
            // Resolved just below through the UserAuthService property, so this service and
            // whatever it depends on get constructed during Initialize.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IUserAuthService, UserAuthService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMachinesService, MachinesService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDocumentsService, DocumentsService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ITrackersService, TrackersService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ITimeReportingService, TimeReportingService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IActivityChecklistService, ActivityChecklistService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IReportsService, ReportsService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IWorkingHoursReportService, WorkingHoursReportService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPickerService, PickerService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMaintenanceService, MaintenanceService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IReportSubmittingService, ReportSubmittingService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMaintenanceHistoryService, MaintenanceHistoryService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IGeolocationService, GeolocationService>();

            // Choosing the start view model here means the first screen is fixed at startup: Main
            // when already authenticated, Login otherwise.
            if (UserAuthService.IsAuthenticated)
            {
                // Tags later exception reports with the stored user id and full name; the
                // unauthenticated branch clears them so reports from the login flow carry no user.
                ExceptionReporterAdapter.SetUserInfo(SettingsAdapter.UserId, SettingsAdapter.UserFullName);
                RegisterStartViewModel<MainViewModel>();
            }
            else
            {
                ExceptionReporterAdapter.RemoveUserInfo();
                RegisterStartViewModel<LoginViewModel>();
            }   
        }

        /// <summary>
        /// Every start view model goes through ExtendedAppStart rather than MvvmCross's default app
        /// start, so the navigate-once guard always applies.
        /// </summary>
        private void RegisterStartViewModel<TViewModel>()    
            where TViewModel : IMvxViewModel
        {
            RegisterCustomAppStart<ExtendedAppStart<TViewModel>>();
        }
    }

    [Preserve(AllMembers = true)]
    public class ExtendedAppStart<TViewModel> : MvxAppStart<TViewModel>
        where TViewModel : IMvxViewModel
    {
        public ExtendedAppStart(
            IMvxApplication application,
            IMvxNavigationService navigationService)
            : base(application, navigationService)
        {
        }

        /// <summary>
        /// Starts false for each app-start instance and is set only after a navigation completes.
        /// </summary>
        private bool Loaded { get; set; }

        /// <summary>
        /// A repeat call after the first completed navigation returns without navigating, so the
        /// start screen is not pushed a second time. If the base navigation throws, Loaded stays
        /// false and a later call tries again.
        /// </summary>
        protected override async Task NavigateToFirstViewModel(object hint = null)
        {
            if (Loaded)
            {
                return;
            }

            await base.NavigateToFirstViewModel(hint);
            Loaded = true;
        }
    }

    /// <summary>
    /// Adapts an async delegate to a synchronous MvxCommand: Execute starts the task, passes it to
    /// DiscardTask and returns without awaiting. The command stays executable while an earlier run
    /// is still in progress.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ExtendedMvxAsyncCommand<T> : MvxCommand<T>
    {
        /// <summary>
        /// One shared always-true predicate per closed generic type, so the command never reports
        /// itself disabled.
        /// </summary>
        private static readonly Func<T, bool> s_canExecute = (arg) => true;

        public ExtendedMvxAsyncCommand(Func<T, Task> execute)
            : base(arg => execute(arg).DiscardTask(), s_canExecute)
        {
        }
    }

    /// <summary>
    /// Parameterless form of the async adapter above: the task is started and not awaited, and
    /// CanExecute is always true.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ExtendedMvxAsyncCommand : MvxCommand
    {
        private static readonly Func<bool> s_canExecute = () => true;

        public ExtendedMvxAsyncCommand(Func<Task> execute)
            : base(() => execute().DiscardTask(), s_canExecute)
        {
        }
    }
    
    /// <summary>
    /// Wraps a synchronous action with the same always-true can-execute predicate.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ExtendedMvxCommand<T> : MvxCommand<T>
    {
        private static readonly Func<T, bool> s_canExecute = (arg) => true;

        public ExtendedMvxCommand(Action<T> execute)
            : base(execute, s_canExecute)
        {
        }
    }

    /// <summary>
    /// Parameterless synchronous command whose CanExecute always returns true.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ExtendedMvxCommand : MvxCommand
    {
        private static readonly Func<bool> s_canExecute = () => true;

        public ExtendedMvxCommand(Action execute)
            : base(execute, s_canExecute)
        {
        }
    }
}
