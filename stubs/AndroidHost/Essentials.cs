// Stand-in for Xamarin.Essentials' Android part (the served netstandard Essentials has none): the
// Platform class follows the current activity through the application's lifecycle callbacks and
// hands permission answers to the requests waiting for them; Init gives the Essentials.Interfaces
// implementations the Android permissions and the camera capture (through Essentials'
// IntermediateActivity, which waits for the camera's result).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Xamarin.Essentials.Implementation;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        private static readonly Dictionary<int, TaskCompletionSource<Permission[]>> s_pending = new Dictionary<int, TaskCompletionSource<Permission[]>>();
        private static Callbacks s_callbacks;
        private static Application s_application;
        private static int s_nextRequestCode = 1000;

        public static Activity CurrentActivity => s_callbacks?.Activity;
        public static global::Android.Content.Context AppContext => Application.Context;

        // Once per application (a host may start the app again in a new application object).
        public static void Init(Application application)
        {
            if (s_application == application)
                return;
            s_application = application;
            s_callbacks = new Callbacks();
            application.RegisterActivityLifecycleCallbacks(s_callbacks);
            PermissionsImplementation.Platform = (permission, request) => request ? RequestAsync(permission) : Task.FromResult(Status(permission));
            MediaPickerImplementation.Platform = CapturePhotoAsync;
            GeocodingImplementation.Platform = location => Task.FromResult(global::Android.Locations.Geocoder.GetFromLocation(location.Latitude, location.Longitude, 5)
                .Select(a => new Placemark { Location = new Location(a.Latitude, a.Longitude), PostalCode = a.PostalCode, Locality = a.Locality, CountryName = a.CountryName }));
        }

        // The Android permissions behind an Essentials permission (storage needs none from API 33).
        private static string[] AndroidPermissions(Permissions.BasePermission permission) => permission switch
        {
            Permissions.Camera => new[] { "android.permission.CAMERA" },
            Permissions.LocationWhenInUse => new[] { "android.permission.ACCESS_COARSE_LOCATION", "android.permission.ACCESS_FINE_LOCATION" },
            Permissions.StorageWrite when Build.VERSION.SdkInt < BuildVersionCodes.Tiramisu => new[] { "android.permission.WRITE_EXTERNAL_STORAGE" },
            Permissions.StorageRead when Build.VERSION.SdkInt < BuildVersionCodes.Tiramisu => new[] { "android.permission.READ_EXTERNAL_STORAGE" },
            _ => Array.Empty<string>(),
        };

        /// <summary>
        /// Only CheckSelfPermission is asked here. Essentials also throws a PermissionException
        /// when a permission is not declared in AndroidManifest.xml, and this stub never checks the
        /// manifest.
        /// </summary>
        private static PermissionStatus Status(Permissions.BasePermission permission)
            => AndroidPermissions(permission).All(p => AppContext.CheckSelfPermission(p) == Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied;

        private static async Task<PermissionStatus> RequestAsync(Permissions.BasePermission permission)
        {
            if (Status(permission) == PermissionStatus.Granted)
                return PermissionStatus.Granted;
            var answers = await RequestPermissionsAsync(AndroidPermissions(permission));
            return answers.All(a => a == Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied;
        }

        // The camera writes the photo to a new file of the app's cache (beside its files, the Personal
        // folder); cancelled, there is none (null).
        private static async Task<FileResult> CapturePhotoAsync(MediaPickerOptions options)
        {
            foreach (var permission in new Permissions.BasePermission[] { new Permissions.Camera(), new Permissions.StorageWrite() })
                if (await RequestAsync(permission) != PermissionStatus.Granted)
                    throw new PermissionException($"{permission.GetType().Name} permission was not granted: {PermissionStatus.Denied}");
            var intent = new Intent(MediaStore.ActionImageCapture);
            if (intent.ResolveActivity(AppContext.PackageManager) == null)
                throw new FeatureNotSupportedException();
            var file = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "cache", "MediaPicker", Guid.NewGuid().ToString("N") + ".jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            intent.PutExtra(MediaStore.ExtraOutput, AndroidX.Core.Content.FileProvider.GetUriForFile(AppContext, AppContext.PackageName + ".fileProvider", new Java.IO.File(file)));
            try
            {
                await IntermediateActivity.StartAsync(intent, 1102);
            }
            catch (OperationCanceledException)
            {
                File.Delete(file);
                return null;
            }
            return new FileResult(file);
        }

        public static void Init(Activity activity, Bundle bundle)
        {
            Init(activity.Application);
            s_callbacks.Activity = activity;
        }

        // Asks the current activity for the permissions; the answer comes through OnRequestPermissionsResult.
        public static Task<Permission[]> RequestPermissionsAsync(params string[] permissions)
        {
            var tcs = new TaskCompletionSource<Permission[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            int code;
            lock (s_pending)
                s_pending[code = s_nextRequestCode++] = tcs;
            CurrentActivity.RequestPermissions(permissions, code);
            return tcs.Task;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            TaskCompletionSource<Permission[]> tcs;
            lock (s_pending)
                if (!s_pending.Remove(requestCode, out tcs))
                    return;
            tcs.TrySetResult(grantResults);
        }

        // Essentials' activity between the app and one started for a result: it starts the intent
        // and, answered, finishes (the activity below is paused meanwhile, then resumed).
        private sealed class IntermediateActivity : Activity
        {
            private static readonly Instrumentation s_system = new Instrumentation();
            private readonly TaskCompletionSource<Intent> _result = new TaskCompletionSource<Intent>(TaskCreationOptions.RunContinuationsAsynchronously);
            private Intent _intent;
            private int _requestCode;
            private Activity _below;

            public static Task<Intent> StartAsync(Intent intent, int requestCode)
            {
                var activity = new IntermediateActivity { _intent = intent, _requestCode = requestCode, _below = CurrentActivity };
                // This activity is never launched through StartActivity as in Essentials. The
                // pause, create and resume calls go straight to Instrumentation, so the activity
                // below hears OnPause and then OnResume only from these calls.
                s_system.CallActivityOnPause(activity._below);
                s_system.CallActivityOnCreate(activity, null);
                s_system.CallActivityOnResume(activity);
                return activity._result.Task;
            }

            protected override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                StartActivityForResult(_intent, _requestCode);
            }

            protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
            {
                Finish();
                s_system.CallActivityOnPause(this);
                s_system.CallActivityOnResume(_below);
                s_system.CallActivityOnDestroy(this);
                if (resultCode == Result.Ok)
                    _result.TrySetResult(data);
                else
                    _result.TrySetCanceled();
            }
        }

        private sealed class Callbacks : Java.Lang.Object, Application.IActivityLifecycleCallbacks
        {
            public Activity Activity { get; set; }

            public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Activity = activity;
            public void OnActivityResumed(Activity activity) => Activity = activity;
            public void OnActivityStarted(Activity activity) { }
            public void OnActivityPaused(Activity activity) { }
            public void OnActivityStopped(Activity activity) { }
            public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }

            public void OnActivityDestroyed(Activity activity)
            {
                if (Activity == activity)
                    Activity = null;
            }
        }
    }
}
