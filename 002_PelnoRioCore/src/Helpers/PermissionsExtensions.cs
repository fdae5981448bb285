/*
 * Extension methods on IPermissions that check runtime permissions, request them when needed and
 * reduce the outcome to a bool. Every request goes through DoRequestPermissionAsync, which checks
 * the current status first and prompts only when the permission is not already granted. Any
 * exception there is logged and becomes PermissionStatus.Unknown. The camera and location helpers
 * read the OS type and version from IDeviceInfoAdapter to choose which permissions to request and
 * which statuses count as success.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.Device;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;


namespace PelnoRio.Core.Helpers
{
    using MvvmCross;

    [Preserve(AllMembers = true)]
    public static class PermissionsExtensions
    {
        public static async Task<bool> RequestPermissionAsync<TPermission>(
            this IPermissions self,
            ILogger logger = null)
            where TPermission : Permissions.BasePermission, new() =>
            await DoRequestPermissionAsync<TPermission>(self, logger) == PermissionStatus.Granted;

        /// <summary>
        /// Permissions are requested in order, and B is requested only if A was granted. A false
        /// result may therefore mean A was refused and B was never prompted.
        /// </summary>
        public static async Task<bool> RequestPermissionsAsync<TPermissionA, TPermissionB>(
            this IPermissions self,
            ILogger logger = null)
            where TPermissionA : Permissions.BasePermission, new()
            where TPermissionB : Permissions.BasePermission, new()
        {
            try
            {
                var init = await self.RequestPermissionAsync<TPermissionA>(logger);
                if (init)
                {
                    init = await self.RequestPermissionAsync<TPermissionB>(logger);
                }
                return init;
            }
            catch (Exception e)
            {
                logger?.LogError(e, "Cannot get {0} permission", string.Join(", ", typeof(TPermissionA), typeof(TPermissionB)));
                return false;
            }
        }

        public static async Task<bool> RequestCameraPermissionAsync(
            this IPermissions self,
            IDeviceInfoAdapter deviceInfo,
            ILogger logger = null)
        {
            var osInfo = deviceInfo.OSInfo;
            switch (osInfo.Type)
            {
                case OSType.iOS: return await self.RequestPermissionAsync<Permissions.Camera>(logger);
                case OSType.Android:
                    // On Android versions below 29.0, write storage is requested after the camera;
                    // for example, 28.0 takes the two-permission path.
                    return osInfo.Version >= new Version(29, 0)
                        ? await self.RequestPermissionAsync<Permissions.Camera>(logger)
                        : await self.RequestPermissionsAsync<Permissions.Camera, Permissions.StorageWrite>(logger);
                // Any other OS type returns false without prompting the user.
                default: return false;
            }
        }

        public static async Task<bool> RequestLocationWhenInUsePermissionAsync(
            this IPermissions self,
            IDeviceInfoAdapter deviceInfo,
            ILogger logger = null)
        {
            var osInfo = deviceInfo.OSInfo;
            // On Android 30.0 and above, a Restricted status also counts as success here.
            if (osInfo.Type == OSType.Android && osInfo.Version >= new Version(30, 0))
            {
                var status = await DoRequestPermissionAsync<Permissions.LocationWhenInUse>(self, logger);
                return status == PermissionStatus.Granted || status == PermissionStatus.Restricted;
            }
            else
            {
                return await self.RequestPermissionAsync<Permissions.LocationWhenInUse>(logger);
            }
        }

        private static async Task<PermissionStatus> DoRequestPermissionAsync<TPermission>(
            IPermissions permissions,
            ILogger logger = null)
            where TPermission : Permissions.BasePermission, new()
        {
            try
            {
                // Checking first avoids showing a prompt when the permission is already granted.
                var status = await permissions.CheckStatusAsync<TPermission>();
                if (status != PermissionStatus.Granted)
                {
                    status = await permissions.RequestAsync<TPermission>();
                }
                return status;
            }
            catch (Exception e)
            {
                logger?.LogError(e, "Cannot get {0} permission", typeof(TPermission));
                // Unknown is never Granted, so every bool wrapper reports false after an
                // exception.
                return PermissionStatus.Unknown;
            }
        }
    }
}
