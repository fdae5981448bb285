/*
 * MvvmCross bootstrap for the Android Forms app. It creates the popup-capable view presenter and
 * configures Serilog logging. It replaces the navigation service with an extended one and maps
 * view models to pages, with some mappings depending on screen size. Platform adapters are
 * registered as lazy singletons. One RaygunAdapter instance, created on first use, backs the
 * network stats, view stats and exception reporter interfaces.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using MvvmCross.Forms.Platforms.Android.Core;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Serilog;
using Microsoft.Extensions.Logging;
using PelnoRio.Raygun;
using Serilog.Extensions.Logging;
using Serilog.Sinks.Xamarin;
using Xamarin.Essentials.Interfaces;
using Seldenor.ModalPopup.Presenters;
using CinchShare.Droid.Sharing;
using MvvmCross.Forms.Presenters;
using Seldenor.FormsKit.Android;
using Seldenor.CheckBox.Android;
using Seldenor.PasswordAutofill.Android;
using Seldenor.PasswordAutofill.Core;
using PelnoRio.UI;
using FFImageLoading.Forms.Platform;
using PelnoRio.Core.Adapters;
using PelnoRio.UI.Pages.UserAuth;
using PelnoRio.UI.Pages.Main;
using PelnoRio.Core.ViewModels.Main;
using PelnoRio.Core.ViewModels.UserAuth;
using PelnoRio.UI.Pages.Settings;
using PelnoRio.Core.ViewModels.Settings;
using PelnoRio.UI.Pages.Documents;
using PelnoRio.Core.ViewModels.Documents;
using PelnoRio.UI.Pages.Machines;
using PelnoRio.Core.ViewModels.Machines;
using PelnoRio.UI.Pages.Maintenance;
using PelnoRio.Core.ViewModels.Maintenance;
using PelnoRio.UI.Pages.Reports;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.UI.Pages.Pickers;
using PelnoRio.Core.ViewModels.Pickers;
using PelnoRio.Droid.Adapters.Dialogs;
using Android.Content.PM;
using Android.Content;
using Android.App;
using Android.OS;
using Xamarin.Forms;
using PelnoRio.Droid.Essentials;
using PelnoRio.Droid.Adapters;

namespace PelnoRio.Droid {

		/// <summary>
		///  Hier die App-spezifischen Eigenschaften und Einstellungen für mobile Geräten vornehmen!
		/// </summary>
		[Preserve(AllMembers = true)]
		public class Setup: MvxFormsAndroidSetup<Core.App, UI.App> {

				RaygunAdapter _raygunAdapter;

				/// <summary>
				/// The adapter is created on first read and resolves ILoggerFactory at that moment,
				/// so it must not be read before logging is registered.
				/// </summary>
				RaygunAdapter RaygunAdapter => 
						_raygunAdapter ?? 
								(_raygunAdapter = new RaygunAdapter (Mvx.IoCProvider.Resolve<ILoggerFactory> ()));


				protected override IMvxAndroidViewPresenter CreateViewPresenter () {

						var presenter =  new ExtendedMvxFormsAndroidViewPresenter (
								GetViewAssemblies (),
								FormsApplication);

						// The presenter is registered so that other code can resolve it as
						// IMvxFormsViewPresenter.
						Mvx.IoCProvider.RegisterSingleton<IMvxFormsViewPresenter> (presenter);
						return presenter;
				}

				protected override ILoggerProvider CreateLogProvider () {

						// No logger is passed, so the provider writes through the static
						// Log.Logger that CreateLogFactory configures.
						return new SerilogLoggerProvider (null, false);
				}

				protected override ILoggerFactory CreateLogFactory () {

						// The global minimum is Debug, so Verbose events are dropped before they
						// reach the Android log sink. The effective level is therefore Debug, even
						// though the sink allows Verbose.
						Log.Logger = new LoggerConfiguration ()
										.MinimumLevel.Debug ()
										.WriteTo.AndroidLog (
												restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Verbose,
												outputTemplate: "[{Level}] {Message:l}{NewLine:l}{Exception:l}")
										.CreateLogger ();

						return new SerilogLoggerFactory ();

				}

				protected override void RegisterDefaultSetupDependencies (IMvxIoCProvider iocProvider) {

						base.RegisterDefaultSetupDependencies(iocProvider);

						// The standard navigation service is replaced. The extended service is
						// built lazily from the view dispatcher and view model loader.
						iocProvider.LazyConstructAndRegisterSingleton<IMvxNavigationService, IMvxViewDispatcher, IMvxViewModelLoader> ((dispatcher, loader) => 
								new ExtendedMvxNavigationService (loader, dispatcher, iocProvider));


						// Each resolve of the extended interface returns the registered navigation
						// service cast to it, so both interfaces share one instance. The cast
						// fails if a different navigation service is registered later.
						iocProvider.RegisterType<IExtendedMvxNavigationService> (() => 
																				 (IExtendedMvxNavigationService) Mvx.IoCProvider.Resolve<IMvxNavigationService>());
				}

				protected override IDictionary<Type, Type> InitializeLookupDictionary (IMvxIoCProvider iocProvider) {

						var lookupDictionary = 
								new Dictionary<Type, Type> {
										{ typeof (LoginViewModel), typeof (LoginPage) },
										{ typeof (MainViewModel), typeof (MainPage) },
										{ typeof (RestorePasswordViewModel), typeof (RestorePasswordPage) },
										{ typeof (MainMenuViewModel), typeof (MainMenuPage) },
										{ typeof (SettingsViewModel), typeof (SettingsPage) },
										{ typeof (FilePreviewerViewModel), typeof (FilePreviewerPage) },
										{ typeof (MachinesViewModel), typeof (MachinesPage) },
										{ typeof (MaintenanceViewModel), typeof (MaintenancePage) },
										{ typeof (ReportsViewModel), typeof (ReportsPage) },
										{ typeof (DocumentsBrowserViewModel), typeof (DocumentsBrowserPage) },
										{ typeof (ServiceEditFormViewModel), typeof (ServiceEditFormPage) },
										{ typeof (ProjectPickerViewModel), typeof (ProjectPickerPage) },
										{ typeof (EmployeePickerViewModel), typeof (EmployeePickerPage) },
										{ typeof (FunctionPickerViewModel), typeof (FunctionPickerPage) },
										{ typeof (MachinePickerViewModel), typeof (MachinePickerPage) },
										{ typeof (WageTypePickerViewModel), typeof (WageTypePickerPage) },
										{ typeof (EmployeeReportPickerViewModel), typeof (EmployeeReportPickerPage) },
										{ typeof (DocumentBatchRenameViewModel), typeof (DocumentBatchRenamePage) },
										{ typeof (TimeReportingViewModel), typeof (TimeReportingPage) },
										{ typeof (ReportActivityPickerViewModel), typeof (ReportActivityPickerPage) },
										{ typeof (ActivityChecklistViewModel), typeof (ActivityChecklistPage) },
										{ typeof (WorkingHoursReportViewModel), typeof (WorkingHoursReportPage) }
								};

						// Devices whose smallest width is under 600 dp count as phones. For
						// example, a 411 dp phone gets the phone detail pages. At 600 dp or more,
						// no page is mapped here for the two detail view models.
						if (ApplicationContext.Resources.Configuration.SmallestScreenWidthDp < 600) {
								lookupDictionary.Add (typeof (MachineDetailsViewModel), typeof (MachineDetailsPhonePage));
								lookupDictionary.Add (typeof (MaintenanceDetailsViewModel), typeof (MaintenanceDetailsPhonePage));
						}
						return lookupDictionary;
				}

				protected override void InitializeFirstChance (IMvxIoCProvider iocProvider) {

						base.InitializeFirstChance (iocProvider);

						// The Forms renderers from these libraries are initialized before any page
						// uses them.
						CachedImageRenderer.Init (enableFastRenderer: false);
						CheckBoxRenderer.Init ();
						ExtendedEntryRenderer.Init ();

						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IGoogleApiAdapter, PelnoRio.Droid.Adapters.GoogleApiAdapter> ();
						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDeviceInfoAdapter, DeviceInfoAdapter> ();
						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILocaleAdapter, LocaleAdapter> ();
						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<INativeHttpAdapter, NativeHttpAdapter> ();
						// This registration and the next two return the same RaygunAdapter
						// instance.
						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<INetworkStatsAdapter> (() => RaygunAdapter);
						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IViewStatsAdapter> (() => RaygunAdapter);

						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IExceptionReporterAdapter> (() => RaygunAdapter);
						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IActivityIndicatorViewAdapter, ActivityIndicatorViewAdapter> ();
						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILocalFileStorageAdapter, LocalFileStorageAdapter> ();
						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppInfoAdapter, AppInfoAdapter> ();
						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IClipboardAdapter, ClipboardAdapter> ();
						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISharingAdapter, SharingAdapter> ();
						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDocumentPickerAdapter, DocumentPickerAdapter> ();
						// The password autofill adapter is created by a factory on first resolve.
						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPasswordAutofillAdapter>(() => {
								return new PasswordAutofillAdapter();
						});
						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IVirtualKeyboardAdapter, VirtualKeyboardAdapter> ();
						// A function is passed rather than an activity, so the current activity is
						// looked up each time a dialog is shown.
						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IExtendedUserDialogs> (() => 
								new ExtendedUserDialogsAdapter (() => Xamarin.Essentials.Platform.CurrentActivity ));
						// Media picking uses the stock Essentials implementation, while
						// geolocation uses the app's own Android implementation.
						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMediaPicker> (() => 
								new Xamarin.Essentials.Implementation.MediaPickerImplementation ());
						Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IGeolocation> (() => 
								new Droid.Essentials.PlatformGeolocation());
				}
		}
}
