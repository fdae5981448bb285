using Android.App;
using PelnoRio.Core.Adapters;

namespace PelnoRio.Droid.Adapters
{
    /// <summary>
    /// The version name of the installed package, as its manifest declares it (e.g. "1.2.3").
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class AppInfoAdapter : IAppInfoAdapter
    {
        public string AppVersion
        {
            get
            {
                var context = Application.Context;
                return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            }
        }
    }
}
