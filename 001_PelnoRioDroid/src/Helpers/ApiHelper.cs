using Android.OS;
using Java.Security;
using MvvmCross;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Javax.Net.Ssl;
using Microsoft.Extensions.Logging;
using PelnoRio.Core;

namespace PelnoRio.Droid.Helpers
{
	/// <summary>
	/// Runtime API level checks. Every property compares Build.VERSION.SdkInt against a minimum API
	/// level.
	/// </summary>
	[MvvmCross.Preserve(AllMembers = true)]
	public static class ApiHelper
	{
		/// <summary>
		/// https://developer.android.com/reference/android/widget/TextView#attr_android:drawableStart
		/// </summary>
		public static bool HasCompoundDrawablesRelativeWithIntrinsicBounds => (int)Build.VERSION.SdkInt >= 17;

		/// <summary>
		/// https://developer.android.com/reference/android/content/Context#NOTIFICATION_SERVICE
		/// </summary>
		public static bool HasNotificationChannels => (int)Build.VERSION.SdkInt >= 26;

		/// <summary>
		/// https://developer.android.com/reference/android/media/AudioManager#getProperty(java.lang.String)
		/// </summary>
		public static bool HasAudioManagerGetProperty => (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.JellyBeanMr1;

		/// <summary>
		/// https://developer.android.com/reference/android/widget/ProgressBar#attr_android:indeterminateTint
		/// </summary>
		public static bool HasProgressBarIndeterminateTintList => (int)Build.VERSION.SdkInt >= 21;

		/// <summary>
		/// Does the platform version support drag & drop functionality.
		/// </summary>
		public static bool HasDragAndDrop =>
			(int)Build.VERSION.SdkInt >= 24; // Android 7.0 (Nougat) or above

		/// <summary>
		/// Does the platform support HttpsUrlConnection.SetHostnameVerifier
		/// </summary>
		public static bool HasNewHttpClientHandler => (int)Build.VERSION.SdkInt >= 21;

		/// <summary>
		/// https://developer.android.com/reference/android/graphics/BlendModeColorFilter
		/// </summary>
		public static bool HasBlendModeColorFilter => (int)Build.VERSION.SdkInt >= 29;

		/// <summary>
		/// https://developer.android.com/reference/android/window/SplashScreenView
		/// </summary>
		public static bool HasSystemSplashScreen => (int)Build.VERSION.SdkInt >= 31;
	}
}
