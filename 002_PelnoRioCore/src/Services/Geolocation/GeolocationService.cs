/*
 * Turns the device's current position into a short address text. It reads a medium-accuracy
 * location, reverse-geocodes it and joins the first placemark's postal code and locality. All work
 * runs inside Task.Run, and every outcome comes back as an ApiClientResponse rather than a thrown
 * exception. Cancellation gives a response with null data. Any other error gives a localized
 * message with the exception text filled in.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

using MvvmCross;

using Xamarin.Essentials.Interfaces;

using PelnoRio.Core.Models.API;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Localization;

namespace PelnoRio.Core.Services.Geolocation
{
    [Preserve(AllMembers = true)]
    public class GeolocationService
        : IGeolocationService
    {
        private readonly IGeolocation _geolocation;
        private readonly IGeocoding _geocoding;
        private readonly LocalizedResources _resources;

        public GeolocationService(
            ILocaleAdapter localeAdapter,
            IGeolocation geolocation,
            IGeocoding geocoding)
        {
            // Localized strings are looked up by key through this wrapper, and both error messages
            // below come from it.
            _resources = new LocalizedResources(localeAdapter);
            _geolocation = geolocation;
            _geocoding = geocoding;
        }

        public Task<ApiClientResponse<string, string>> LocateAddressAsync(CancellationToken cancellationToken = default)
        {
            return Task.Run(async () =>
            {                
                try
                {
                    // The cancellation token is forwarded only to the location request, so the
                    // geocoding step below cannot be cancelled through it.
                    var location = await _geolocation.GetLocationAsync(
                        new GeolocationRequest
                        {
                            DesiredAccuracy = GeolocationAccuracy.Medium,
                            Timeout = TimeSpan.FromSeconds(25)
                        },
                        cancellationToken);

                    var placemarks = await _geocoding.GetPlacemarksAsync(location);

                    // A null or empty placemark result is reported as a localized error rather
                    // than as empty data.
                    if (placemarks is null || !placemarks.Any())
                    {
                        return new ApiClientResponse<string, string>(error: _resources["ServiceEditFormPageDialogLocationAddressError"]);
                    }

                    // Only the first placemark is used, and any others are ignored.
                    var placemark = placemarks.First();

                    // Null or empty parts are skipped before joining. Postal code "P" with
                    // locality "L" gives "P L", a missing locality gives just "P", and two empty
                    // parts give an empty string, which is still returned as data.
                    return new ApiClientResponse<string, string>(
                        data: string.Join(" ", new[] { placemark.PostalCode, placemark.Locality }.Where(next => !string.IsNullOrEmpty(next)).ToArray()));
                }
                catch (TaskCanceledException)
                {
                    // user canceled, just don't push any data into the field and return nothing very early

                    return new ApiClientResponse<string, string>(data: null);
                }
                catch (Exception exc)
                {
                    // Unable to locate device!            

                    return new ApiClientResponse<string, string>(error: string.Format(_resources["ServiceEditFormPageDialogLocationAddressErrorDetailed"], exc.Message));
                }
            });
        }
    }
}
