using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Locations;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Location = Xamarin.Essentials.Location;

namespace PelnoRio.Droid.Essentials
{
    /// <summary>
    /// The device position from Android's location service: the next fix of the best enabled
    /// provider for the accuracy asked (GPS for high accuracy, else the network one when there
    /// is one). Null when no fix comes within the request's timeout; the token cancels the wait
    /// with a TaskCanceledException. Throws FeatureNotEnabledException when no provider is enabled.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class PlatformGeolocation : IGeolocation
    {
        public async Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            var manager = (LocationManager)Application.Context.GetSystemService(Context.LocationService);
            var providers = manager.GetProviders(true);
            if (providers.Count == 0)
                throw new FeatureNotEnabledException("Location services are not enabled on device.");

            var wantsGps = request.DesiredAccuracy >= GeolocationAccuracy.High;
            var provider = providers.Contains(LocationManager.GpsProvider) && (wantsGps || !providers.Contains(LocationManager.NetworkProvider))
                ? LocationManager.GpsProvider
                : providers.Contains(LocationManager.NetworkProvider) ? LocationManager.NetworkProvider : providers.First();

            var listener = new SingleLocationListener();
            manager.RequestLocationUpdates(provider, 0, 0, listener);
            try
            {
                var timeout = request.Timeout > TimeSpan.Zero ? request.Timeout : Timeout.InfiniteTimeSpan;
                var done = await Task.WhenAny(listener.Fix.Task, Task.Delay(timeout, cancelToken));
                if (cancelToken.IsCancellationRequested)
                    throw new TaskCanceledException();
                if (done != listener.Fix.Task)
                    return null;
                var fix = listener.Fix.Task.Result;
                return new Location(fix.Latitude, fix.Longitude, DateTimeOffset.FromUnixTimeMilliseconds(fix.Time))
                {
                    Altitude = fix.Altitude,
                    Accuracy = fix.Accuracy
                };
            }
            finally
            {
                manager.RemoveUpdates(listener);
            }
        }

        private sealed class SingleLocationListener : Java.Lang.Object, ILocationListener
        {
            public TaskCompletionSource<Android.Locations.Location> Fix { get; } =
                new TaskCompletionSource<Android.Locations.Location>(TaskCreationOptions.RunContinuationsAsynchronously);

            public void OnLocationChanged(Android.Locations.Location location) => Fix.TrySetResult(location);
        }
    }
}
