// Stand-in for Mono.Android's application model (Android.App, Android.Content, Android.OS): the
// application object, activities and their lifecycle callbacks, contexts, intents and bundles.
// The host (the Device stand-in, or a test) starts things the way Android does, through
// Instrumentation. Main-thread work goes to Application.SynchronizationContext when the host has
// set one, and runs inline otherwise.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        private static Application s_current;
        private readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() => s_current = this;
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) => s_current = this;

        public static Context Context => s_current;

        // The main (UI) thread's context; the host sets it when it runs a main loop.
        public static SynchronizationContext SynchronizationContext { get; set; }

        internal static Application Current => s_current;

        public override Context ApplicationContext => this;

        public virtual void OnCreate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_callbacks)
                _callbacks.Add(callback);
        }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] callbacks;
            lock (_callbacks)
                callbacks = _callbacks.ToArray();
            foreach (var callback in callbacks)
                call(callback);
        }

        internal static bool IsMainThread => SynchronizationContext == null || SynchronizationContext.Current == SynchronizationContext;

        // Runs on the main thread after delay; inline when there is no main loop and no delay.
        internal static void Post(Action action, long delayMillis = 0)
        {
            var context = SynchronizationContext;
            if (delayMillis > 0)
                Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => Post(action));
            else if (context == null)
                action();
            else
                context.Post(_ => action(), null);
        }

        public interface IActivityLifecycleCallbacks : Android.Runtime.IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
    }

    public class Activity : ContextWrapper
    {
        public Activity() { }
        public Activity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Views.Window Window { get; } = new Views.Window();
        public Application Application => Application.Current;
        public override Context ApplicationContext => Application.Current;
        public int ThemeResId { get; private set; }
        public bool IsFinishing { get; private set; }
        public bool IsResumed { get; private set; }

        // The activities started for a result and not answered yet: request code -> intent.
        public IDictionary<int, Intent> PendingResults { get; } = new Dictionary<int, Intent>();

        // The permission requests the system has not answered yet: request code -> permissions.
        public IDictionary<int, string[]> PendingPermissionRequests { get; } = new Dictionary<int, string[]>();

        public virtual void SetTheme(int resId) => ThemeResId = resId;

        /// <summary>
        /// Only records the request: no dialog is shown and no answer comes until the host calls
        /// Instrumentation.CallActivityOnRequestPermissionsResult, whereas Android asks the user,
        /// or answers at once for permissions already granted.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) => PendingPermissionRequests[requestCode] = permissions;

        public void SetContentView(Views.View view) => Window.SetContentView(view);

        public void RunOnUiThread(Action action)
        {
            if (Application.IsMainThread)
                action();
            else
                Application.Post(action);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            StartActivity(intent);
            PendingResults[requestCode] = intent;
        }

        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// Only sets IsFinishing; unlike Android, the activity is not then paused, stopped and
        /// destroyed, so the host has to drive those callbacks itself through Instrumentation.
        /// </summary>
        public void Finish() => IsFinishing = true;

        protected virtual void OnCreate(Bundle savedInstanceState)
            => Application.Current?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));

        protected virtual void OnRestart() { }

        protected virtual void OnStart() => Application.Current?.Dispatch(c => c.OnActivityStarted(this));

        protected virtual void OnResume()
        {
            IsResumed = true;
            Application.Current?.Dispatch(c => c.OnActivityResumed(this));
        }

        protected virtual void OnPause()
        {
            IsResumed = false;
            Application.Current?.Dispatch(c => c.OnActivityPaused(this));
        }

        protected virtual void OnStop() => Application.Current?.Dispatch(c => c.OnActivityStopped(this));

        protected virtual void OnDestroy() => Application.Current?.Dispatch(c => c.OnActivityDestroyed(this));

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }

        internal void PerformCreate(Bundle bundle) => OnCreate(bundle);
        internal void PerformRestart() => OnRestart();
        internal void PerformStart() => OnStart();
        internal void PerformResume()
        {
            OnResume();
            Window.SetVisible(true);
        }
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy()
        {
            OnDestroy();
            Window.SetVisible(false);
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data)
        {
            PendingResults.Remove(requestCode);
            OnActivityResult(requestCode, resultCode, data);
        }
    }

    // What Android's system does to an application and its activities, for the host to call.
    public class Instrumentation
    {
        // The user turns a permission on or off in the app's settings (UiAutomation's grant and revoke).
        public void GrantRuntimePermission(string permission) => PackageManager.SetPermission(permission, Permission.Granted);
        /// <summary>
        /// Only the recorded permission state changes here; Android also kills the app's process
        /// when one of its runtime permissions is revoked.
        /// </summary>
        public void RevokeRuntimePermission(string permission) => PackageManager.SetPermission(permission, Permission.Denied);

        public void CallApplicationOnCreate(Application app) => app.OnCreate();
        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.PerformCreate(icicle);
        public void CallActivityOnRestart(Activity activity) => activity.PerformRestart();
        public void CallActivityOnStart(Activity activity) => activity.PerformStart();
        public void CallActivityOnResume(Activity activity) => activity.PerformResume();
        public void CallActivityOnPause(Activity activity) => activity.PerformPause();
        public void CallActivityOnStop(Activity activity) => activity.PerformStop();
        public void CallActivityOnDestroy(Activity activity) => activity.PerformDestroy();

        // The answer of an activity started for a result (a picker, the camera).
        public void CallActivityOnActivityResult(Activity activity, int requestCode, Result resultCode, Intent data)
            => activity.PerformActivityResult(requestCode, resultCode, data);

        // The user's answer to a permission request: the system keeps it, then tells the activity.
        public void CallActivityOnRequestPermissionsResult(Activity activity, int requestCode, string[] permissions, Permission[] grantResults)
        {
            for (var i = 0; i < permissions.Length; i++)
                PackageManager.SetPermission(permissions[i], grantResults[i]);
            activity.PendingPermissionRequests.Remove(requestCode);
            activity.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }

    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool Debuggable { get; set; }
        public bool ResizeableActivity { get; set; }
        public bool AllowBackup { get; set; }
        public bool UsesCleartextTraffic { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public bool ResizeableActivity { get; set; }
    }

    // The system's activity manager: the other apps' activities the app started, in order, until
    // the host takes them (the host plays those apps).
    public class ActivityManager : Java.Lang.Object
    {
        private readonly List<Intent> _started = new List<Intent>();

        internal void Started(Intent intent)
        {
            lock (_started)
                _started.Add(intent);
        }

        public IReadOnlyList<Intent> TakeStarted()
        {
            lock (_started)
            {
                var started = _started.ToList();
                _started.Clear();
                return started;
            }
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, Java.Lang.ICharSequence name, NotificationImportance importance)
        {
            Id = id;
            Name = name?.ToString();
            Importance = importance;
        }

        public NotificationChannel(string id, string name, NotificationImportance importance)
            : this(id, new Java.Lang.String(name), importance) { }

        public string Id { get; }
        public string Name { get; }
        public string Description { get; set; }
        public NotificationImportance Importance { get; }
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

    // The system's notification service: it keeps the channels the app creates.
    public class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        /// <summary>
        /// A channel with the same id is replaced whole, importance included; Android keeps an
        /// existing channel and only updates its name and description, or lowers its importance.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
                _channels[channel.Id] = channel;
        }
    }
}

namespace Java.Lang
{
    public interface ICharSequence : Android.Runtime.IJavaObject { }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;
        public String(string value) => _value = value;
        public override string ToString() => _value;
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string WindowService = "window";
        public const string ClipboardService = "clipboard";
        public const string NotificationService = "notification";
        public const string LocationService = "location";
        public const string ActivityService = "activity";

        // One phone: the system services are shared by every context.
        private static readonly Dictionary<string, Java.Lang.Object> s_services = new Dictionary<string, Java.Lang.Object>
        {
            [WindowService] = new Views.WindowManager(),
            [ClipboardService] = new ClipboardManager(),
            [NotificationService] = new App.NotificationManager(),
            [LocationService] = new Locations.LocationManager(),
            [ActivityService] = new App.ActivityManager(),
        };

        protected Context() { }
        protected Context(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual Context ApplicationContext => this;
        public PackageManager PackageManager => PackageManager.Instance;
        public string PackageName => PackageManager.Instance.PackageName;
        /// <summary>
        /// Every context here returns Resources.System, whereas in Android a context's Resources
        /// holds the app's own resources and Resources.System only the framework's.
        /// </summary>
        public Resources Resources => Resources.System;
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Java.Lang.Object GetSystemService(string name) => s_services.TryGetValue(name, out var service) ? service : null;

        public Permission CheckSelfPermission(string permission) => PackageManager.CheckPermission(permission, PackageName);

        // Hands the intent to the other app's activity that takes it; the activity manager keeps it.
        public virtual void StartActivity(Intent intent)
        {
            if (PackageManager.Resolve(intent) == null)
                throw new ActivityNotFoundException($"No Activity found to handle {intent}");
            ((App.ActivityManager)GetSystemService(ActivityService)).Started(intent);
        }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    // Content is read from files: file:// uris, and the content:// uris of the app's file providers
    // (AndroidX.Core.Content.FileProvider); no other content provider is installed here.
    public class ContentResolver : Java.Lang.Object
    {
        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(FilePath(uri));

        public Stream OpenOutputStream(Android.Net.Uri uri) => File.Create(FilePath(uri));

        // The type a provider gives its content: from the file's extension, as FileProvider does.
        public string GetType(Android.Net.Uri uri) => Path.GetExtension(uri.Path)?.ToLowerInvariant() switch
        {
            ".jpg" or ".jpeg" => "image/jpeg", ".png" => "image/png", ".pdf" => "application/pdf", ".txt" => "text/plain",
            _ => "application/octet-stream",
        };

        private static string FilePath(Android.Net.Uri uri) => uri.Scheme == "file" ? uri.Path
            : AndroidX.Core.Content.FileProvider.GetFileForUri(uri) ?? throw new FileNotFoundException($"No content provider: {uri}");

        /// <summary>
        /// Always gives null here; Android returns a cursor from the uri's provider, and null only
        /// when the query fails.
        /// </summary>
        public Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent() { }
        public Intent(string action) => Action = action;
        public Intent(string action, Android.Net.Uri uri) : this(action) => Data = uri;

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public ClipData ClipData { get; set; }
        public ISet<string> Categories { get; } = new HashSet<string>();
        public Bundle Extras { get; } = new Bundle();

        /// <summary>
        /// Here SetType and SetData leave each other alone, so an intent can carry both a type and
        /// data; in Android, setType clears any data set before and setData clears any type, and
        /// SetDataAndType is needed to keep both.
        /// </summary>
        public Intent SetType(string type) { Type = type; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent PutExtra(string name, bool value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, string value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, Intent value) { Extras.Put(name, value); return this; }
        public bool HasExtra(string name) => Extras.ContainsKey(name);

        public ComponentName ResolveActivity(PackageManager pm) => pm.ResolveActivity(this);

        public static Intent CreateChooser(Intent target, string title)
            => new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        public override string ToString() => $"Intent {{ act={Action} dat={Data} typ={Type}{(HasExtra(ExtraStream) ? $" stream={Extras.Get(ExtraStream)}" : "")} }}";
    }

    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 1, NewTask = 0x10000000 }

    // What an activity takes: its action, data schemes and types ("image/*"), and the categories
    // an intent may ask for; matched as Android does for an activity started by an intent.
    public class IntentFilter : Java.Lang.Object
    {
        private readonly string[] _schemes, _types;

        public IntentFilter(string action, string schemes = null, string types = null, string category = null)
        {
            Action = action;
            _schemes = schemes?.Split(' ') ?? Array.Empty<string>();
            _types = types?.Split(' ') ?? Array.Empty<string>();
            Category = category;
        }

        public string Action { get; }
        public string Category { get; }

        public bool Matches(Intent intent, string type)
        {
            var scheme = intent.Data?.Scheme;
            var schemeOk = _schemes.Length > 0 ? _schemes.Contains(scheme) : scheme == null || (_types.Length > 0 && (scheme == "content" || scheme == "file"));
            var typeOk = type == null ? _types.Length == 0
                : _types.Any(t => t == "*/*" || t == type || (t.EndsWith("/*") && type.StartsWith(t.Substring(0, t.Length - 1))));
            return intent.Action == Action && schemeOk && typeOk && intent.Categories.All(c => c == Category);
        }
    }

    public class ClipData : Java.Lang.Object
    {
        private readonly List<Item> _items = new List<Item>();

        public ClipData(string label, Item item)
        {
            Label = label;
            _items.Add(item);
        }

        public string Label { get; }
        public int ItemCount => _items.Count;
        public Item GetItemAt(int index) => _items[index];
        public void AddItem(Item item) => _items.Add(item);

        public static ClipData NewPlainText(string label, string text) => new ClipData(label, new Item(text));

        public class Item : Java.Lang.Object
        {
            public Item(string text) => Text = text;
            public Item(Android.Net.Uri uri) => Uri = uri;

            public string Text { get; }
            public Android.Net.Uri Uri { get; }
        }
    }

    // The system clipboard: it holds the last clip put on it.
    public class ClipboardManager : Java.Lang.Object
    {
        /// <summary>
        /// Any code can read and write the clip here; Android 10 and later let only the foreground
        /// app or the default input method read the clipboard.
        /// </summary>
        public ClipData PrimaryClip { get; set; }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string package, string className)
        {
            PackageName = package;
            ClassName = className;
        }

        public string PackageName { get; }
        public string ClassName { get; }
    }

    public interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;
        public int Which { get; }
    }

    public class DialogKeyEventArgs : EventArgs
    {
        public DialogKeyEventArgs(Views.Keycode keyCode, Views.KeyEvent e)
        {
            KeyCode = keyCode;
            Event = e;
        }

        public Views.Keycode KeyCode { get; }
        public Views.KeyEvent Event { get; }
        public bool Handled { get; set; }
    }

    public interface IParcelable : Android.Runtime.IJavaObject { }
}

namespace Android.Database
{
    public interface ICursor : Android.Runtime.IJavaObject
    {
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        void Close();
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum PackageInfoFlags { MetaData = 0x80 }

    public class ApplicationInfo : Java.Lang.Object
    {
        public Bundle MetaData { get; internal set; }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public long LongVersionCode { get; internal set; }
    }

    // The app's package as its AndroidManifest.xml (next to the program) declares it, with its
    // permissions; the intents the app sends are for the other apps installed.
    public class PackageManager : Java.Lang.Object
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private static PackageManager s_instance;
        private readonly System.Xml.Linq.XDocument _manifest;

        private PackageManager()
        {
            var path = System.IO.Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            _manifest = System.IO.File.Exists(path) ? System.Xml.Linq.XDocument.Load(path) : new System.Xml.Linq.XDocument(new System.Xml.Linq.XElement("manifest"));
        }

        internal static PackageManager Instance => s_instance ??= new PackageManager();

        private string Attribute(System.Xml.Linq.XElement e, string name, bool android = true)
            => (string)e?.Attribute(android ? System.Xml.Linq.XName.Get(name, AndroidNs) : name);

        internal string PackageName => Attribute(_manifest.Root, "package", false) ?? "app";

        /// <summary>
        /// packageName is ignored, so every name gives this app's own manifest data; Android throws
        /// PackageManager.NameNotFoundException for a package that is not installed.
        /// </summary>
        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            var info = new ApplicationInfo();
            if (flags.HasFlag(PackageInfoFlags.MetaData))
            {
                info.MetaData = new Bundle();
                foreach (var e in _manifest.Root.Elements("application").Elements("meta-data"))
                    info.MetaData.Put(Attribute(e, "name"), Attribute(e, "value"));
            }
            return info;
        }

        /// <summary>
        /// packageName and flags are both ignored here, as in GetApplicationInfo, so any name gives
        /// this app's own package info.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo
        {
            PackageName = PackageName,
            VersionName = Attribute(_manifest.Root, "versionName"),
            LongVersionCode = long.TryParse(Attribute(_manifest.Root, "versionCode"), out var code) ? code : 0,
        };

        // The activity of another app that takes the intent (the first whose filter matches), if any.
        // From API 30 on, only when the manifest's <queries> declare an intent like it (its action, and
        // the data's scheme or mime type where given), as Android lets the app see only those apps.
        public ComponentName ResolveActivity(Intent intent)
        {
            var visible = !int.TryParse(Attribute(_manifest.Root.Element("uses-sdk"), "targetSdkVersion"), out var sdk) || sdk < 30
                || _manifest.Root.Elements("queries").Elements("intent").Any(q => new IntentFilter(Attribute(q.Element("action"), "name"),
                    Attribute(q.Element("data"), "scheme"), Attribute(q.Element("data"), "mimeType")).Matches(new Intent(intent.Action) { Data = intent.Data }, TypeOf(intent)));
            return visible ? Resolve(intent) : null;
        }

        // Starting an activity is not limited by what the app sees.
        internal ComponentName Resolve(Intent intent)
        {
            var type = TypeOf(intent);
            lock (InstalledActivities)
                return InstalledActivities.FirstOrDefault(a => a.Filter.Matches(intent, type)).Activity;
        }

        private static string TypeOf(Intent intent) => intent.Type ?? (intent.Data?.Scheme == "content" ? Android.App.Application.Context.ContentResolver.GetType(intent.Data) : null);

        // The other apps' activities on this phone, each with the intents it takes (a stock phone's
        // system apps); the host installs or removes some to play another phone.
        public static IList<(ComponentName Activity, IntentFilter Filter)> InstalledActivities { get; } = new List<(ComponentName, IntentFilter)>
        {
            (new ComponentName("android", "com.android.internal.app.ChooserActivity"), new IntentFilter(Intent.ActionChooser)),
            (new ComponentName("com.android.documentsui", "com.android.documentsui.picker.PickActivity"), new IntentFilter(Intent.ActionGetContent, types: "*/*", category: Intent.CategoryOpenable)),
            (new ComponentName("com.android.camera", "com.android.camera.CaptureActivity"), new IntentFilter(Provider.MediaStore.ActionImageCapture)),
            (new ComponentName("com.android.dialer", "com.android.dialer.DialtactsActivity"), new IntentFilter(Intent.ActionDial, schemes: "tel")),
            (new ComponentName("com.android.chrome", "com.google.android.apps.chrome.Main"), new IntentFilter(Intent.ActionView, schemes: "http https")),
            (new ComponentName("com.google.android.apps.maps", "com.google.android.maps.MapsActivity"), new IntentFilter(Intent.ActionView, schemes: "geo")),
            (new ComponentName("com.google.android.apps.photos", "com.google.android.apps.photos.viewer.ViewerActivity"), new IntentFilter(Intent.ActionView, types: "image/* video/*")),
            (new ComponentName("com.google.android.apps.docs", "com.google.android.apps.viewer.PdfViewerActivity"), new IntentFilter(Intent.ActionView, types: "application/pdf")),
            (new ComponentName("com.google.android.gm", "com.google.android.gm.ComposeActivityGmailExternal"), new IntentFilter(Intent.ActionSend, types: "*/*")),
        };

        // Runtime permissions: those the manifest asks for are granted at install (as adb install -g
        // does), and change with the user's answers and the host's grants and revokes.
        private static readonly HashSet<string> s_revoked = new HashSet<string>();

        /// <summary>
        /// pkgName is ignored, so the answer always comes from this app's manifest and the shared
        /// revoked set, whatever package is asked about.
        /// </summary>
        public Permission CheckPermission(string permName, string pkgName)
        {
            lock (s_revoked)
                return !s_revoked.Contains(permName) && _manifest.Root.Elements("uses-permission").Any(e => Attribute(e, "name") == permName)
                    ? Permission.Granted : Permission.Denied;
        }

        internal static void SetPermission(string permName, Permission state)
        {
            lock (s_revoked)
                if (state == Permission.Granted)
                    s_revoked.Remove(permName);
                else
                    s_revoked.Add(permName);
        }
    }
}
