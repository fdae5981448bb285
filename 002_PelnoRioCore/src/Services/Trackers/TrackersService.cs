/*
 * Builds the tracker view model for one machine from two remote sources. The first is position
 * data holding markers and icons, which is fetched once and kept in memory; the second is the
 * current tracker positions, which are fetched on every request. GetMachineTrackerAsync checks the
 * GPS licence, fills the cache through InitCacheAsync and gets the positions, and then
 * GetTrackerViewModel joins the machine's marker to its position and decodes icons through
 * per-data-set memory caches. Failures come back as the error string of an ApiClientResponse
 * instead of an exception.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Localization;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Tracker;
using PelnoRio.Core.Services.API;
using PelnoRio.Core.ViewModels.Trackers;
using MvvmCross;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using PelnoRio.Core.Models;

namespace PelnoRio.Core.Services.Trackers
{
    [MvvmCross.PreserveAttribute(AllMembers = true)]
    public class TrackersService : ITrackersService
    {
        #region Constructor

        readonly IApiService _apiService;
        readonly ISettingsAdapter _settingsAdapter;
        readonly LocalizedResources _resources;
        readonly IMvxViewModelLoader _viewModelLoader;
        readonly ILogger<TrackersService> _log;

        public TrackersService(IApiService apiService,
                               ISettingsAdapter settingsAdapter,
                               ILocaleAdapter localeAdapter,
                               IMvxViewModelLoader viewModelLoader,
                               ILogger<TrackersService> log)
        {
            _apiService = apiService;
            _settingsAdapter = settingsAdapter;
            _viewModelLoader = viewModelLoader;
            _log = log;

            _resources = new LocalizedResources(localeAdapter);
        }

        #endregion

        #region Data

        /// <summary>
        /// Position data from the last successful InitCacheAsync; it stays until a forced refresh
        /// replaces it together with both icon caches.
        /// </summary>
        PositionDataMobileResponseModel.PositionDataMobileModel _cachedData;
        /// <summary>
        /// Decoded icon bytes keyed by icon id, one cache for marker icons and one for status
        /// icons. Both are recreated whenever _cachedData is replaced, so no image from older data
        /// is reused.
        /// </summary>
        IMemoryCache _iconsBase64Cache;
        IMemoryCache _statusIconsBase64Cache;

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns an ApiClientResponse holding null data when the user has no GPS licence or the
        /// machine has no marker or position. It returns the error message when either API call
        /// reports a non-zero status, and the built view model otherwise. The work runs on a
        /// thread-pool task, and any exception, including one from a null inr, is turned into an
        /// error response carrying its message.
        /// </summary>
        public Task<ApiClientResponse<TrackerItemViewModel, string>> GetMachineTrackerAsync(string inr)
        {
            return Task.Run(async () => {

                try
                {
                    if (!_settingsAdapter.HasGpsApp)
                    {
                        _log.LogDebug("Current user doesn't have the GPS app license");

                        return new ApiClientResponse<TrackerItemViewModel, string>((TrackerItemViewModel)null);
                    }

                    // Passes false, so position data is fetched only on the first call, or again
                    // after an earlier failure left the cache empty.
                    var initCacheRes = await InitCacheAsync(false);

                    if (initCacheRes.HasError)
                    {
                        return new ApiClientResponse<TrackerItemViewModel, string>(initCacheRes.Error);
                    }

                    // Positions are not cached, so each call asks the API for current locations.
                    var trackerPositionsRes = await GetCurrentPositionsAsync();

                    if (trackerPositionsRes.HasError)
                    {
                        return new ApiClientResponse<TrackerItemViewModel, string>(trackerPositionsRes.Error);
                    }

                    return new ApiClientResponse<TrackerItemViewModel, string>(GetTrackerViewModel(
                        inr.ToString(),
                        _cachedData,
                        trackerPositionsRes.Data.PositionDataList,
                        _iconsBase64Cache,
                        _statusIconsBase64Cache
                    ));

                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Cannot get the machine tracker data");

                    return new ApiClientResponse<TrackerItemViewModel, string>(ex.Message);
                }
            });
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A non-zero StatusCode from the API counts as failure and its StatusMessage becomes the
        /// response error; otherwise the whole response is the data.
        /// </summary>
        async Task<ApiClientResponse<TrackerCurrentPositionResponseModel, string>> GetCurrentPositionsAsync()
        {
            _log.LogDebug("GetCurrentPositionsAsync");

            var response = await _apiService.GetCurrentPositionAsync(_settingsAdapter.SeldenorAdrNr,
                                                                     _settingsAdapter.Login,
                                                                     _settingsAdapter.Password,
                                                                     _settingsAdapter.SeldenorDomain);
            if (response.StatusCode != 0)
            {
                return new ApiClientResponse<TrackerCurrentPositionResponseModel, string>(response.StatusMessage);
            }

            _log.LogDebug("Obtained urrent tracker positions");

            return new ApiClientResponse<TrackerCurrentPositionResponseModel, string>(response);
        }

        /// <summary>
        /// Returns true without a request when data is already cached and forceRefresh is false. On
        /// success it replaces the cached data and both icon caches together; on an API error it
        /// leaves the previous cache untouched and returns the status message.
        /// </summary>
        async Task<ApiClientResponse<bool, string>> InitCacheAsync(bool forceRefresh)
        {
            _log.LogDebug("InitCacheAsync");

            if (!forceRefresh && _cachedData != null)
            {
                return new ApiClientResponse<bool, string>(true);
            }

            var posDataResponse = await _apiService.GetPositionDataMobileAsync(_settingsAdapter.SeldenorAdrNr,
                                                                               _settingsAdapter.UsergroupMaster,
                                                                               _settingsAdapter.Login,
                                                                               _settingsAdapter.Password,
                                                                               _settingsAdapter.SeldenorDomain);

            if (posDataResponse.StatusCode != 0)
            {
                return new ApiClientResponse<bool, string>(posDataResponse.StatusMessage);
            }

            _log.LogDebug("Obtained position data");

            _cachedData = posDataResponse.PositionDataMobile;
            _iconsBase64Cache = new MemoryCache(new MemoryCacheOptions());
            _statusIconsBase64Cache = new MemoryCache(new MemoryCacheOptions());

            return new ApiClientResponse<bool, string>(true);
        }

        /// <summary>
        /// Finds the first marker whose Inr matches, then the first current position with the same
        /// tracker ID, and returns null if the data, its marker list, the marker or the position is
        /// missing. Name joins Inr and description with a space, so "123" and "Excavator" give "123
        /// Excavator", and Time and Updated both take the position time.
        /// </summary>
        TrackerItemViewModel GetTrackerViewModel(string inr,
                                                 PositionDataMobileResponseModel.PositionDataMobileModel cachedData,
                                                 IList<TrackerCurrentPositionResponseModel.TrackerCurrentPositionModel> cachedPositionsData,
                                                 IMemoryCache iconsCache,
                                                 IMemoryCache statusIconsCache)
        {
            if (cachedData == null)
            {
                _log.LogWarning("GetTrackerViewModel is called when $cachedData is null");

                return null;
            }

            if (cachedData.Markers == null)
                return null;

            var marker = cachedData.Markers.Where(m => m.Inr == inr).FirstOrDefault();

            if (marker == null)
            {
                _log.LogDebug("Cannot find a marker with Inr = {0}", inr);

                return null;
            }

            var position = cachedPositionsData.FirstOrDefault(next => next.IdTracker == marker.IdTracker);

            if (position == null)
            {
                _log.LogDebug("Cannot find cuurent position with ID_Tracker = {0}", marker.IdTracker);

                return null;
            }

            var vm = new TrackerItemViewModel()
            {
                Time = position.Time,
                Position = new GeoPosition(position.Latitude, position.Longitude),
                Id = position.Id,
                Updated = position.Time,
                Status = GetIconText(position.Status, cachedData.StatusIcons),
                TrackerId = position.IdTracker,
                MarkerIcon = GetIcon(marker.IconId, cachedData.Icons, iconsCache),
                StatusIcon = GetIcon(marker.Status, cachedData.StatusIcons, statusIconsCache),
                Group = marker.Gruppe,
                Name = string.Join(" ", marker.Inr, marker.Bezeichnung),
                Inr = marker.Inr,
                Description = marker.Bezeichnung,
                ConstructionSite = marker.ConstructionSite,
                SerialNumber = marker.SerialNumber,
                System = marker.GPSSystemName,
                IsVehicle = marker.IsVehicle
            };

            return vm;
        }

        /// <summary>
        /// Looks up the text of the icon with the given id; the result is null when the list is
        /// null or no icon matches.
        /// </summary>
        string GetIconText(int iconId, System.Collections.Generic.IEnumerable<PositionDataMobileResponseModel.IconModel> icons)
        {
            if (icons == null)
                return null;

            var icon = icons.FirstOrDefault(i => i.Id == iconId);
            if (icon == null)
                return null;

            return icon.Text;
        }

        /// <summary>
        /// Decodes an icon's Base64 image through the given cache, where GetOrCreate runs the
        /// factory only when the id is not present yet. A missing icon, or an image that is not
        /// valid Base64, gives null. A null icon list returns null without touching the cache.
        /// </summary>
        byte[] GetIcon(int iconId, System.Collections.Generic.IEnumerable<PositionDataMobileResponseModel.IconModel> icons, IMemoryCache iconsCache)
        {
            if (icons == null)
                return null;

            return iconsCache.GetOrCreate<byte[]>(iconId, (entry) => {
                var icon = icons.FirstOrDefault(i => i.Id == iconId);

                if (icon == null)
                    return null;

                try
                {
                    return System.Convert.FromBase64String(icon.Image);
                }
                catch
                {
                    return null;
                }
            });
        }


        #endregion
    }
}
