/*
 * Application class that runs once per process. After the base OnCreate it initializes Raygun
 * crash reporting, Acr user dialogs, FFImageLoading and Xamarin.Essentials, in that order.
 * RegisterSetup tells MvvmCross to use Setup for the platform bootstrap.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using FFImageLoading.Forms.Platform;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Views;
using Acr.UserDialogs;
using PelnoRio.Core;
using Mindscape.Raygun4Net;
using PelnoRio.Raygun;

namespace PelnoRio.Droid {

		/// <summary>
		///  Hier die App-spezifischen Eigenschaften und Einstellungen für mobile Geräten vornehmen!
		/// </summary>
		[Application (Label = "@string/app_name",
			     Icon = "@mipmap/ic_launcher",
			     RoundIcon = "@mipmap/ic_launcher_round",
			     Theme = "@style/AppTheme",
			     Debuggable = false,
			     ResizeableActivity = true,
			     AllowBackup = true,
			     UsesCleartextTraffic = true)]
		[MvvmCross.Preserve (AllMembers = true)]
		public class MainApplication: MvxAndroidApplication {

				void InitRaygun () {

						// After this call, unhandled exceptions are reported to Raygun.
						RaygunClient.Initialize ("YOUR_RAYGUN_API_KEY")
										.AttachCrashReporting ();
				}

				void InitAcrDialogs () {

						// Dialogs need the application instance to find the current activity.
						UserDialogs.Init (this);
				}

				void InitFFImageLoading () {

						CachedImageRenderer.Init(enableFastRenderer: true);
				}

				void InitEssentials () {

						Xamarin.Essentials.Platform.Init (this);
				}

				public MainApplication(System.IntPtr handle, JniHandleOwnership transer):base(handle, transer) {


				}

				/// <summary>
				///     Vor Anwendungsstart auszuführender Code
				/// </summary>
				public override void OnCreate() {
						// The base class runs first, and only then are the libraries initialized.
						base.OnCreate();

						InitRaygun ();
						InitAcrDialogs ();
						InitFFImageLoading ();
						InitEssentials ();
				}

				/// <summary>
				///     Setup der App verwenden
				/// </summary>
				protected override void RegisterSetup() {
						// MvvmCross builds this Setup type when it bootstraps the app.
						this.RegisterSetupType<Setup>();
				}
		}
}
