/*
 * Answers whether server-side features are available by checking three pieces of backend data:
 * handshake data with its mobile data version, the werkstatt settings, and the RestAPI version.
 * Each is fetched lazily on first need and kept in a cache field until FlushAsync clears all
 * three. RefreshAsync flushes, then refetches the handshake and settings, leaving the version to
 * be fetched on demand. One semaphore serializes every cache fill and the flush. A failed fetch is
 * logged and leaves its cache empty so the next call retries, and the asking feature check returns
 * false.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.API;

namespace PelnoRio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public class SeldenorDomainService : ISeldenorDomainService
    {
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly ISeldenorWebApiClientIdProvider _clientIdProvider;
        private readonly IApiService _apiService;

        // NOTE: Used to protect properties from simultaneous reads and writes
        private readonly SemaphoreSlim _semaphore;

        private readonly ILogger<SeldenorDomainService> _logger;

        // NOTE: We cache the results of handshake.

        private HandshakeResponseModel _handshakeCache;

        // NOTE: We cache the werkstatt settings in case we perform several operations with them, because request itself is quite heavy.

        private WerkstattSettingsResponseModel _settingsCache;

        // NOTE: We cache RestAPI version until the cache is flushed.

        private MySeldenorRestApiVersionResponse _apiVersionCache;

        public SeldenorDomainService(
            IApiService apiService,
            ISeldenorWebApiClientIdProvider clientIdProvider,
            ISettingsAdapter settingsAdapter,
            ILogger<SeldenorDomainService> logger)
        {
            _settingsAdapter = settingsAdapter;
            _apiService = apiService;
            _clientIdProvider = clientIdProvider;
            _logger = logger;

            // An initial count of 1 lets one caller in at a time. SemaphoreSlim is not reentrant,
            // so no method may await another fetch while holding it.
            _semaphore = new SemaphoreSlim(1);
        }

        public async Task RefreshAsync()
        {
            // Flushing first makes the two fetches below go to the server instead of returning
            // cached data. Each step takes the semaphore on its own, so other calls can run in
            // between.
            await FlushAsync();

            await GetHandshakeDataAsync();
            await GetWerkstattSettingsAsync();
        }
        
        public async Task FlushAsync()
        {
            await _semaphore.WaitAsync();
            try
            {
                _handshakeCache = null;
                _settingsCache = null;
                _apiVersionCache = null;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<bool> IsExtendedInventoryInfoAvailableAsync()
        {
            // NOTE: This only makes a request if no handshake result is cached yet.

            if (!await GetHandshakeDataAsync())
            {
                return false;
            }

            // The cache is read after the semaphore is released, so a concurrent flush can empty
            // it; the null-conditional then makes the lifted comparison false.
            return _handshakeCache?.SeldenorMobileDataVersion >= 20190702;
        }

        public async Task<bool> IsAppointmentGroupsFeatureAvailableAsync()
        {
            // NOTE: This only makes a request if no handshake result is cached yet.

            if (!await GetHandshakeDataAsync())
            {
                return false;
            }

            return _handshakeCache?.SeldenorMobileDataVersion >= 20191010;
        }

        public async Task<bool> IsConstructionTimeEnabledAsync()
        {
            if (!await GetWerkstattSettingsAsync())
            {
                return false;
            }

            // A cache emptied meanwhile by a flush counts as disabled.
            return _settingsCache?.HasConstructionTime ?? false;
        }

        public async Task<bool> IsMaintenanceHistoryAvailableAsync()
        {
            if (!await GetRestApiVersionAsync())
            {
                return false;
            }

            // Checked again because a flush may have run after the fetch released the semaphore.
            if (_apiVersionCache == null) return false;

            // A develop server version enables every version-gated feature in this class.
            if (_apiVersionCache.IsDevelopVersion)
            {
                return true;
            }
            
            // Below major 21 gives false and above 21 gives true. Within 21, minor 0 passes, minor
            // 1 fails and minor 2 or later passes, e.g. 21.1 gives false and 21.3 gives true.
            if (_apiVersionCache.Version.Major < 21)
            {
                return false;
            }
            if (_apiVersionCache.Version.Major > 21)
            {
                return true;
            }

            if (_apiVersionCache.Version.Minor == 0)
            {
                return true;
            }

            return _apiVersionCache.Version.Minor >= 2;
        }

        public async Task<bool> IsMachineListGroupingAvailableAsync()
        {
            if (!await GetRestApiVersionAsync())
            {
                return false;
            }
            
            if (_apiVersionCache == null) return false;

            if (_apiVersionCache.IsDevelopVersion)
            {
                return true;
            }

            if (_apiVersionCache.Version.Major < 21)
            {
                return false;
            }
            if (_apiVersionCache.Version.Major > 21)
            {
                return true;
            }

            if (_apiVersionCache.Version.Minor == 0)
            {
                return true;
            }

            // Within major 21, minor 0 passes, minor 1 fails, minor 2 passes only from build 1 on,
            // and minor 3 or later passes, e.g. 21.2.0 gives false and 21.2.1 gives true.
            if (_apiVersionCache.Version.Minor == 1)
            {
                return false;
            }

            return _apiVersionCache.Version.Minor != 2 || _apiVersionCache.Version.Build >= 1;
        }

        public async Task<bool> IsReportAbsencesAndExpensesFeatureAvailableAsync()
        {
            if (!await GetRestApiVersionAsync())
            {
                return false;
            }

            if (_apiVersionCache == null) return false;

            if (_apiVersionCache.IsDevelopVersion)
            {
                return true;
            }

            // Needs major 22 or later. Within 22, minor 0 and minor 2 or later pass, while minor 1
            // needs build 1 or higher, e.g. 22.1.0 gives false and 22.1.1 gives true.
            if (_apiVersionCache.Version.Major < 22)
            {
                return false;
            }
            if (_apiVersionCache.Version.Major > 22)
            {
                return true;
            }

            if (_apiVersionCache.Version.Minor == 0)
            {
                return true;
            }

            return _apiVersionCache.Version.Minor != 1 || _apiVersionCache.Version.Build >= 1;
        }

        /// <summary>
        /// Returns true when a handshake is cached or a new one reports IsSuccess, and caches it
        /// only then. Any exception from the request is logged and turned into false.
        /// </summary>
        private async Task<bool> GetHandshakeDataAsync()
        {
            await _semaphore.WaitAsync();
            try
            {
                if (_handshakeCache != null)
                {
                    return true;
                }

                HandshakeResponseModel result = await _clientIdProvider.GetHandshakeDataAsync();
                if (result.IsSuccess)
                {
                    _handshakeCache = result;
                    return true;
                }

                return false;
            }
            catch (Exception error)
            {
                _logger.LogWarning(error, "Cannot perform a handshake");
                return false;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private async Task<bool> GetWerkstattSettingsAsync()
        {
            await _semaphore.WaitAsync();
            try
            {
                if (_settingsCache != null)
                {
                    return true;
                }

                // Any non-null response counts as success and is cached; null leaves the cache
                // empty so the next call asks again.
                WerkstattSettingsResponseModel result = await _apiService.GetWerkstattSettingsAsync(_settingsAdapter);
                if (result != null)
                {
                    _settingsCache = result;
                    return true;
                }

                return false;
            }
            catch (Exception error)
            {
                _logger.LogWarning(error, "Cannot get the werkstatt settings");
                return false;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private async Task<bool> GetRestApiVersionAsync()
        {
            await _semaphore.WaitAsync();
            try
            {
                if (_apiVersionCache != null)
                {
                    return true;
                }
                
                // The URL is read from settings at fetch time, so a changed server address takes
                // effect only after a flush.
                var url = _settingsAdapter.SeldenorWebserviceURL;
                
                MySeldenorRestApiVersionResponse result = await _apiService.GetServerVersionAsync(url);
                if (result != null)
                {
                    _apiVersionCache = result;
                    return true;
                }

                return false;
            }
            catch (Exception error)
            {
                _logger.LogWarning(error, "Cannot get the RestAPI version");
                return false;
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
