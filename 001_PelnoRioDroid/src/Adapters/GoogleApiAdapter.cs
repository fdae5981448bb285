/*
 * Reads the maps API key from the app's manifest meta-data on each access.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Com.Google.Android.Gms.Maps;
using MvvmCross;
using PelnoRio.Core.Adapters;

namespace PelnoRio.Droid.Adapters
{
    [Preserve(AllMembers = true)]
    public class GoogleApiAdapter : IGoogleApiAdapter
    {
        public string ApiKey
        {
            get
            {
                var appInfo = Application.Context.PackageManager.GetApplicationInfo(Application.Context.PackageName, PackageInfoFlags.MetaData);
                var bundle = appInfo.MetaData;
                // Bundle.GetString returns null when the key is absent, so a missing entry shows
                // up as a null ApiKey.
                return bundle.GetString("com.google.android.maps.v2.API_KEY");
            }
        }
    }
}
