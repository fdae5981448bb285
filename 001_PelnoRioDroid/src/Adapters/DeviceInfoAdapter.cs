/*
 * Reports screen, status bar and navigation bar sizes in density-independent units, along with
 * orientation, device, OS and locale details, for the current Android activity.
 * CalculateScreenSize measures the screen width, height, status bar height and density together on
 * first use and keeps them in nullable fields, so later reads reuse them. The soft-button sizes
 * are measured again on every read but divide by the cached density. Every value goes through the
 * Xamarin.Essentials current activity, so each call needs a live activity.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.Device;

namespace PelnoRio.Droid.Adapters
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class DeviceInfoAdapter : IDeviceInfoAdapter
    {
        #region Private properties & fields

        /// <summary>
        /// Cached results of CalculateScreenSize; null means not yet measured.
        /// </summary>
        private int? _widthInDpi;
        private int? _heightInDpi;
        private int? _statusBarHeightInDpi;
        /// <summary>
        /// Pixels per dp from DisplayMetrics, for example 2.75.
        /// </summary>
        private float? _scale = null;

        private Activity Activity => Xamarin.Essentials.Platform.CurrentActivity;

        private IWindowManager WindowManager
            => Activity.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();

        private Resources Resources
            => Activity.Resources;

        /// <summary>
        /// Masked screen layout size classes 3 (large) and 4 (xlarge) count as tablet, and 1 and 2
        /// as phone.
        /// </summary>
        private bool IsTablet
            => ((int)Resources.Configuration.ScreenLayout & (int)ScreenLayout.SizeMask) >= 3;

        private bool IsSmartphone
            => !IsTablet;

        /// <summary>
        /// API level 17 is the first level with Display.GetRealSize, which the soft-button measures
        /// need.
        /// </summary>
        private bool IsJellyBeanMr1
            => (int)Build.VERSION.SdkInt >= 17;

        #endregion

        #region Private methods

        private void CalculateScreenSize()
        {
            // Runs only while any cached value is missing, so one pass fills all four fields and
            // the check stays false afterwards.
            if (_widthInDpi == null || _heightInDpi == null || _statusBarHeightInDpi == null || _scale == null)
            {
                var display = WindowManager.DefaultDisplay;

                _scale = Resources.DisplayMetrics.Density;

                var metrics = new DisplayMetrics();
                // GetMetrics gives the area available to the app, which can exclude system bars,
                // unlike GetRealSize used further down.
                display.GetMetrics(metrics);

                var widthInPixels = metrics.WidthPixels;
                var heightInPixels = metrics.HeightPixels;

                // The cast truncates: 1080 px at density 2.75 is 392.7, stored as 392.
                _widthInDpi = (int)(widthInPixels / _scale);
                _heightInDpi = (int)(heightInPixels / _scale);

                // Looks up the platform's own status bar dimension, which GetDimensionPixelSize
                // converts to pixels for this screen; for example 66 px becomes 24 at density
                // 2.75.
                var statusBarHeightId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
                var statusBarHeightInPixels = Resources.GetDimensionPixelSize(statusBarHeightId);
                _statusBarHeightInDpi = (int)(statusBarHeightInPixels / _scale);
            }
        }

        #endregion

        #region IDeviceInfoAdapter

        public float ScreenHeightInPoints
        {
            get
            {
                CalculateScreenSize();
                return _heightInDpi.Value;
            }
        }

        public float ScreenWidthInPoints
        {
            get
            {
                CalculateScreenSize();
                return _widthInDpi.Value;
            }
        }

        public float StatusBarHeightInPoints
        {
            get
            {
                CalculateScreenSize();
                return _statusBarHeightInDpi.Value;
            }
        }

        public float SoftButtonsBarHeightInPoints
        {
            get
            {
                // Called only so that _scale is set before the division below.
                CalculateScreenSize();
                if (!IsJellyBeanMr1)
                {
                    // Below API 17 the real display size cannot be read, so the bar is reported as
                    // zero.
                    return 0;
                }
                var wm = WindowManager;
                var display = wm.DefaultDisplay;
                var realMetrics = new Point();
                display.GetRealSize(realMetrics);
                var metrics = new DisplayMetrics();
                wm.DefaultDisplay.GetMetrics(metrics);
                // Real height minus usable height gives the bar in pixels: 2340 − 2214 = 126 px,
                // which is about 45.8 at density 2.75. Unlike the cached values, this one is not
                // truncated.
                return (realMetrics.Y - metrics.HeightPixels) / _scale.Value;
            }
        }

        public float SoftButtonsBarWidthInPoints
        {
            get
            {
                CalculateScreenSize();
                if (!IsJellyBeanMr1)
                {
                    return 0;
                }
                var wm = WindowManager;
                var display = wm.DefaultDisplay;
                var realMetrics = new Point();
                display.GetRealSize(realMetrics);
                var metrics = new DisplayMetrics();
                wm.DefaultDisplay.GetMetrics(metrics);
                // Same calculation on the horizontal axis; it is non-zero only when the real width
                // exceeds the usable width.
                return (realMetrics.X - metrics.WidthPixels) / _scale.Value;
            }
        }

        public DeviceOrientation Orientation
        {
            get
            {
                var orientation = Resources.Configuration.Orientation;
                // Any value other than Landscape, including Square and Undefined, is reported as
                // Portrait.
                switch (orientation)
                {
                    case global::Android.Content.Res.Orientation.Landscape:
                        return DeviceOrientation.Landscape;
                    case global::Android.Content.Res.Orientation.Portrait:
                    default:
                        return DeviceOrientation.Portrait;
                }
            }
        }

        public DeviceInfo DeviceInfo => new DeviceInfo(
            Build.Manufacturer,
            Build.Model,
            Build.Device
        );

        public OSInfo OSInfo => new OSInfo(
            OSType.Android,
            Build.VERSION.Release,
            new Version((int)Build.VERSION.SdkInt, 0)
        );

        /// <summary>
        /// Returns a new default Thickness on each read, because no inset is measured on this
        /// platform.
        /// </summary>
        public Thickness<float> SafeAreaInsets => new Thickness<float>();

        /// <summary>
        /// Java's Locale string form joins language and country with an underscore, for example
        /// "en_US".
        /// </summary>
        public string DeviceLanguage => Java.Util.Locale.Default.ToString();

        #endregion
    }
}
