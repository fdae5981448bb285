// Stand-in for Xamarin.Essentials' Android Platform class (the served netstandard Essentials has
// none): it follows the current activity through the application's lifecycle callbacks, and hands
// permission answers to the requests waiting for them.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        private static readonly Dictionary<int, TaskCompletionSource<Permission[]>> s_pending = new Dictionary<int, TaskCompletionSource<Permission[]>>();
        private static Callbacks s_callbacks;
        private static int s_nextRequestCode = 1000;

        public static Activity CurrentActivity => s_callbacks?.Activity;
        public static global::Android.Content.Context AppContext => Application.Context;

        public static void Init(Application application)
        {
            if (s_callbacks != null)
                return;
            s_callbacks = new Callbacks();
            application.RegisterActivityLifecycleCallbacks(s_callbacks);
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
