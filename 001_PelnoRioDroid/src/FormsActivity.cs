/*
 * The launcher activity hosts the Forms app through MvvmCross. On creation it picks a splash path,
 * sets the tab and toolbar layouts, forces light mode, and then starts notifications, popups and
 * Raygun pulse tracking. Activity results go to the document picker adapter first, and permission
 * results go to Xamarin.Essentials before the base class.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using AndroidX.AppCompat.App;
using MvvmCross.Forms.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Core;
using Rg.Plugins.Popup;
using Mindscape.Raygun4Net;
using PelnoRio.UI;
using Xamarin.Forms.Platform.Android;
using PelnoRio.Core;
using PelnoRio.Droid.Helpers;
using PelnoRio.Droid.Adapters;
using MvvmCross;
using PelnoRio.Core.Adapters;

namespace PelnoRio.Droid {

		/// <summary>
		///  Hier die App-spezifischen Eigenschaften und Einstellungen für mobile Geräten vornehmen!
		/// </summary>
		[Activity (MainLauncher = true,
			   Theme = "@style/AppTheme.Splash",
			   ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
			   Label = "@string/app_name",
			   Icon = "@mipmap/ic_launcher",
			   RoundIcon = "@mipmap/ic_launcher_round",
			   ResizeableActivity = true)]
		public class FormsActivity: 
				MvxFormsAppCompatActivity<Setup, Core.App, UI.App> {

				/// <summary>
				/// This resolves from the IoC container on every access and casts to the concrete
				/// adapter.
				/// </summary>
				DocumentPickerAdapter DocumentPickerAdapter => (DocumentPickerAdapter) Mvx.IoCProvider.Resolve<IDocumentPickerAdapter>();

				protected override void OnCreate (Bundle bundle) {

					// With a system splash screen, the MvvmCross setup is initialized explicitly
					// before the splash is installed. Otherwise the splash theme from the
					// attribute is swapped for AppTheme.
					if (ApiHelper.HasSystemSplashScreen) {
						var setup = MvxAndroidSetupSingleton.EnsureSingletonAvailable (this);
						setup.EnsureInitialized ();
						AndroidX.Core.SplashScreen.SplashScreen.InstallSplashScreen (this);
					} else {
						SetTheme (Resource.Style.AppTheme);
					}
						// Both layouts are set before base.OnCreate builds the Forms host.
						FormsAppCompatActivity.TabLayoutResource = Resource.Layout.tabs;
						FormsAppCompatActivity.ToolbarResource = Resource.Layout.toolbar;

						// This keeps the light theme even when the device uses dark mode.
						Delegate.SetLocalNightMode (AppCompatDelegate.ModeNightNo);

						base.OnCreate (bundle);

						NotificationsHelper.Init ();
						Popup.Init (this);

						RaygunClient.Current.AttachPulse (this);
				}

				protected override void OnActivityResult (int requestCode, Result resultCode, Intent data) {

						// A true result means the picker consumed the result, so the base class
						// never sees it.
						if (DocumentPickerAdapter.TryProcessActivityResult (requestCode, resultCode, data))
								return;
						
					base.OnActivityResult (requestCode, resultCode, data);
				}

			public override void OnRequestPermissionsResult (int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) {

					Xamarin.Essentials.Platform.OnRequestPermissionsResult (requestCode, permissions, grantResults);

					base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			}



		}
}
