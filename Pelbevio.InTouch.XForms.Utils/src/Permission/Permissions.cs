using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;

namespace Pelbevio.InTouch.XForms.Utils.Permission
{
    /// <summary>
    /// Class for permissions.
    /// </summary>
    public static class Permissions
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Permissions));

        /// <summary>
        /// Serialises check and request sequences so two callers never prompt the user for
        /// permissions at the same time.
        /// </summary>
        private static readonly SemaphoreSlim locker = new(1);
        /// <summary>
        /// Remembers permission type names that were granted once, so later calls skip the platform
        /// check. Entries are never removed, so a permission revoked later in the same process
        /// still reads as granted.
        /// </summary>
        private static readonly ConcurrentBag<string> grants = new();

        /// <summary>
        /// Get camera permission status.
        /// </summary>
        /// <param name="request">If already granted ignore request.</param>
        /// <param name="rationale">Invocation to show rationale and open setting to grant not granted permission.</param>
        /// <returns>Boolean if permission is granted.</returns>
        public static Task<bool> IsCameraPermissionGrantedAsync(bool request = true, Func<Task<bool>>? rationale = null)
        {
            return ArePermissionsGrantedAsync(request, rationale, new Camera());
        }

        /// <summary>
        /// Get read contacts permission status.
        /// </summary>
        /// <param name="request">If already granted ignore request.</param>
        /// <param name="rationale">Invocation to show rationale and open setting to grant not granted permission.</param>
        /// <returns>Boolean if permission is granted.</returns>
        public static Task<bool> IsContactsPermissionGrantedAsync(bool request = true, Func<Task<bool>>? rationale = null)
        {
            return ArePermissionsGrantedAsync(request, rationale, new ContactsRead());
        }

        /// <summary>
        /// Get all time location permission status.
        /// </summary>
        /// <param name="request">If already granted ignore request.</param>
        /// <param name="rationale">Invocation to show rationale and open setting to grant not granted permission.</param>
        /// <returns>Boolean if permission is granted.</returns>
        public static Task<bool> IsLocationAlwaysPermissionGrantedAsync(bool request = true, Func<Task<bool>>? rationale = null)
        {
            return ArePermissionsGrantedAsync(request, rationale, new LocationAlways());
        }

        /// <summary>
        /// Get location permission status while app is active.
        /// </summary>
        /// <param name="request">If already granted ignore request.</param>
        /// <param name="rationale">Invocation to show rationale and open setting to grant not granted permission.</param>
        /// <returns>Boolean if permission is granted.</returns>
        public static Task<bool> IsLocationPermissionGrantedAsync(bool request = true, Func<Task<bool>>? rationale = null)
        {
            return ArePermissionsGrantedAsync(request, rationale, new LocationWhenInUse());
        }

        /// <summary>
        /// Get pick picture permission status.
        /// </summary>
        /// <param name="request">If already granted ignore request.</param>
        /// <param name="rationale">Invocation to show rationale and open setting to grant not granted permission.</param>
        /// <returns>Boolean if all permissions are granted.</returns>
        public static Task<bool> IsPickPicturePermissionGrantedAsync(bool request = true, Func<Task<bool>>? rationale = null)
        {
            // Android 13 and later use the Media permission in place of the storage read and write
            // pair.
            if (Device.RuntimePlatform == Device.Android && DeviceInfo.Version.Major >= 13)
            {
                return ArePermissionsGrantedAsync(request, rationale, new Camera(), new Photos(), new Media());
            }
            else
            {
                return ArePermissionsGrantedAsync(request, rationale, new Camera(), new Photos(), new StorageRead(), new StorageWrite());
            }
        }

        /// <summary>
        /// Get take picture permission status.
        /// </summary>
        /// <param name="request">If already granted ignore request.</param>
        /// <param name="rationale">Invocation to show rationale and open setting to grant not granted permission.</param>
        /// <returns>Boolean if all permissions are granted.</returns>
        public static Task<bool> IsTakePicturePermissionGrantedAsync(bool request = true, Func<Task<bool>>? rationale = null)
        {
            if (Device.RuntimePlatform == Device.Android && DeviceInfo.Version.Major >= 13)
            {
                return ArePermissionsGrantedAsync(request, rationale, new Camera(), new Photos(), new Media());
            }
            else
            {
                return ArePermissionsGrantedAsync(request, rationale, new Camera(), new Photos(), new StorageRead(), new StorageWrite());
            }
        }

        /// <summary>
        /// Get storage permission status to read and write.
        /// </summary>
        /// <param name="request">If already granted ignore request.</param>
        /// <param name="rationale">Invocation to show rationale and open setting to grant not granted permission.</param>
        /// <returns>Boolean if both permissions are granted.</returns>
        public static Task<bool> IsStoragePermissionGrantedAsync(bool request = true, Func<Task<bool>>? rationale = null)
        {
            if (Device.RuntimePlatform == Device.Android && DeviceInfo.Version.Major >= 13)
            {
                return ArePermissionsGrantedAsync(request, rationale, new Media());
            }
            else
            {
                return ArePermissionsGrantedAsync(request, rationale, new StorageRead(), new StorageWrite());
            }
        }

        /// <summary>
        /// Get microphone permission status.
        /// </summary>
        /// <param name="request">If already granted ignore request.</param>
        /// <param name="rationale">Invocation to show rationale and open setting to grant not granted permission.</param>
        /// <returns>Boolean if all permissions are granted.</returns>
        public static Task<bool> IsMicrophonePermissionGrantedAsync(bool request = true, Func<Task<bool>>? rationale = null)
        {
            return ArePermissionsGrantedAsync(request, rationale, new Microphone());
        }

        /// <summary>
        /// Gets the status of one permission.
        /// </summary>
        /// <param name="permission">The permission to check the status for.</param>
        /// <param name="request">True if we should request a permission if it doesn't already have it.</param>
        /// <param name="rationale">Invocation to show rationale and open setting to grant not granted permission.</param>
        /// <returns>Boolean if permission is granted.</returns>
        public static Task<bool> IsPermissionGrantedAsync(BasePlatformPermission permission, bool request = true, Func<Task<bool>>? rationale = null)
        {
            return ArePermissionsGrantedAsync(request, rationale, permission);
        }

        /// <summary>
        /// Returns true only when every given permission is granted. An empty list is never served
        /// from the cache and still runs the full check.
        /// </summary>
        private static async Task<bool> ArePermissionsGrantedAsync(bool request, Func<Task<bool>>? rationale, params BasePlatformPermission[] permissions)
        {
            // Allow settings-change if 'grant' contains at least one permission which is not checked
            bool granted = permissions.Any() && permissions.All(p => grants.Contains(p.GetType().Name));
            if (granted)
            {
                return true;
            }
            else
            {
                try
                {
                    await locker.WaitAsync();

                    IList<BasePlatformPermission> toRequest;

                    // This first pass only checks the status. The second pass below then prompts
                    // only for those still missing.
                    toRequest = await CheckPermissionsAsync(false, permissions);

                    granted = !toRequest.Any();

                    // Only request permission which has not already been granted.
                    if (!granted && request)
                    {
                        toRequest = await CheckPermissionsAsync(true, toRequest);
                        granted = !toRequest.Any();
                    }

                    // The rationale runs on the main thread; when it returns true the user is sent
                    // to the app settings. The result of this call is not re-checked here.
                    if (!granted && rationale != null)
                    {
                        await DeviceEx.InvokeOnMainThreadAsync(
                            new Func<Task>(async () =>
                            {
                                if (await rationale())
                                {
                                    AppInfo.ShowSettingsUI();
                                }
                            }),
                            false);
                    }
                }
                catch
                {
                    // On an unknown platform, such as unit tests, a failure counts as granted;
                    // elsewhere it counts as denied.
                    granted = DeviceInfo.Platform == DevicePlatform.Unknown;
                    log.Error($"ArePermissionsGranted: {permissions} could not be requested. Device was {DeviceInfo.Platform}.");
                }
                finally
                {
                    locker.Release();
                }
            }

            // Caching happens outside the lock, after release, and only for a fully granted set.
            if (granted)
            {
                foreach (var permission in permissions)
                {
                    grants.Add(permission.GetType().Name);
                }
            }

            return granted;
        }

        private static async Task<IList<T>> CheckPermissionsAsync<T>(bool request, IEnumerable<T> permissions) where T : BasePlatformPermission
        {
            // An unknown platform reports nothing missing, so all permissions are treated as
            // granted.
            if (DeviceInfo.Platform != DevicePlatform.Unknown)
            {
                return await DeviceEx.InvokeOnMainThreadAsync(
                    new Func<Task<List<T>>>(async () =>
                    {
                        // Filter out permissions to request
                        var toRequest = new List<T>();

                        // Permissions are checked one by one on the main thread, so prompts appear
                        // in the order given.
                        foreach (var p in permissions)
                        {
                            var status = await p.CheckStatusAsync();
                            if (status != PermissionStatus.Granted && request)
                            {
                                status = await p.RequestAsync();
                            }

                            if (status != PermissionStatus.Granted)
                            {
                                toRequest.Add(p);
                            }
                        }

                        return toRequest;
                    }),
                    false);
            }

            return new List<T>();
        }
    }
}
