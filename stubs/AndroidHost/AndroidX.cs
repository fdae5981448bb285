// Stand-in for the AndroidX bindings 001 uses (AppCompat, Fragment, Core, Core.SplashScreen,
// Browser, SwipeRefreshLayout), on top of the Android stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;

namespace AndroidX.Fragment.App
{
    /// <summary>
    /// Show here makes the dialog and shows it at once; AndroidX commits a fragment transaction and
    /// only later creates the dialog in the fragment's lifecycle, passing any saved state.
    /// </summary>
    public class FragmentActivity : Activity
    {
        public FragmentActivity() => SupportFragmentManager = new FragmentManager(this);

        public FragmentManager SupportFragmentManager { get; }
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly Dictionary<string, Fragment> _fragments = new Dictionary<string, Fragment>();
        private readonly FragmentActivity _activity;

        internal FragmentManager(FragmentActivity activity) => _activity = activity;

        internal void Add(Fragment fragment, string tag)
        {
            fragment.Activity = _activity;
            _fragments[tag ?? fragment.GetHashCode().ToString()] = fragment;
        }

        internal void Remove(Fragment fragment) { foreach (var key in _fragments.Where(p => p.Value == fragment).Select(p => p.Key).ToList()) _fragments.Remove(key); }
    }

    public class Fragment : Java.Lang.Object
    {
        public FragmentActivity Activity { get; internal set; }
    }

    // Shows the dialog its OnCreateDialog makes, and forgets itself when the dialog closes.
    public class DialogFragment : Fragment
    {
        private FragmentManager _manager;

        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState) => new Dialog(Activity);

        public void Show(FragmentManager manager, string tag)
        {
            _manager = manager;
            manager.Add(this, tag);
            Dialog = OnCreateDialog(null);
            Dialog.DismissEvent += (s, e) => _manager.Remove(this);
            Dialog.Show();
        }

        public void Dismiss() => Dialog?.Dismiss();
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatDelegate Delegate { get; } = new AppCompatDelegate();
    }

    public class AppCompatDelegate : Java.Lang.Object
    {
        public const int ModeNightFollowSystem = -1;
        public const int ModeNightNo = 1;

        public int LocalNightMode { get; private set; } = ModeNightFollowSystem;

        /// <summary>
        /// In this stub the mode is only stored. AppCompat applies a changed local night mode, and
        /// this can recreate the activity.
        /// </summary>
        public void SetLocalNightMode(int mode) => LocalNightMode = mode;
    }

    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment { }

    public class AlertDialog : Android.App.AlertDialog
    {
        public AlertDialog(Context context, int themeResId = 0) : base(context, themeResId) { }

        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(context) { }
            public Builder(Context context, int themeResId) : base(context, themeResId) { }

            protected override Android.App.AlertDialog NewDialog(Context context, int themeResId) => new AlertDialog(context, themeResId);
        }
    }
}

namespace AndroidX.Core.SplashScreen
{
    public class SplashScreen : Java.Lang.Object
    {
        private SplashScreen(Activity activity) => Activity = activity;

        public Activity Activity { get; }

        // Nothing is drawn here, so the splash is over at once.
        public static SplashScreen InstallSplashScreen(Activity activity) => new SplashScreen(activity);
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        private static Dictionary<int, int> s_colors;

        // The app's colours: its Resource.Color ids with the values of its values/colors.xml.
        public static int GetColor(Context context, int id)
        {
            // The table is built on the first call only and kept for the process, so later changes
            // to Application.Current or colors.xml are not seen. Android looks each id up in the
            // app's compiled resources.
            if (s_colors == null)
            {
                var colors = new Dictionary<int, int>();
                var path = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "values", "colors.xml");
                var ids = Android.App.Application.Current?.GetType().Assembly.GetTypes()
                    .FirstOrDefault(t => t.Name == "Color" && t.DeclaringType?.Name == "Resource")?
                    .GetFields(BindingFlags.Public | BindingFlags.Static);
                if (ids != null && System.IO.File.Exists(path))
                    foreach (var e in XDocument.Load(path).Root.Elements("color"))
                        foreach (var f in ids.Where(f => f.Name == (string)e.Attribute("name")))
                            colors[(int)f.GetValue(null)] = Android.Graphics.Color.ParseColor(e.Value.Trim());
                s_colors = colors;
            }
            return s_colors.TryGetValue(id, out var color) ? color : throw new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{id:x}");
        }
    }

    // Gives a content uri for a file when the manifest declares a provider with the authority.
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var path = System.IO.Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var declared = System.IO.File.Exists(path) && XDocument.Load(path).Root.Elements("application").Elements("provider")
                .Any(p => ((string)p.Attribute(android + "authorities"))?.Split(';').Contains(authority) == true);
            if (!declared)
                throw new ArgumentException($"Couldn't find meta-data for provider with authority {authority}");
            // Here every file gets the path name root with its whole path, whatever paths the
            // provider's meta-data lists. AndroidX throws IllegalArgumentException for a file
            // outside those configured paths.
            return Android.Net.Uri.Parse($"content://{authority}/root{file.Path}");
        }

        // The file behind a uri GetUriForFile gave (what the provider opens), else null.
        internal static string GetFileForUri(Android.Net.Uri uri)
        {
            var path = uri.Scheme == "content" ? uri.Path : null;
            return path != null && path.StartsWith("/root/") ? path.Substring("/root".Length) : null;
        }
    }
}

namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsIntent : Java.Lang.Object
    {
        private CustomTabsIntent(int toolbarColor) => ToolbarColor = toolbarColor;

        /// <summary>
        /// The colour is only kept. LaunchUrl here sends a plain view intent, while AndroidX adds
        /// the toolbar colour and its Custom Tabs extras to the intent.
        /// </summary>
        public int ToolbarColor { get; }

        // Opens the url in the browser (StartActivity throws when none is installed).
        public void LaunchUrl(Context context, Android.Net.Uri url) => context.StartActivity(new Intent(Intent.ActionView, url));

        public class Builder : Java.Lang.Object
        {
            private int _color;

            public Builder SetToolbarColor(int color)
            {
                _color = color;
                return this;
            }

            public CustomTabsIntent Build() => new CustomTabsIntent(_color);
        }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : Android.Widget.FrameLayout
    {
        public SwipeRefreshLayout(Context context) : base(context) { }

        public bool Refreshing { get; set; }
    }
}
