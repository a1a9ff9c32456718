using System.Collections.Generic;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace Pelbevio.InTouch.XForms.Droid.Permission
{
    /// <summary>
    ///     Defines the post notifications permissions and wraps them to be used with Essentials.
    /// </summary>
    internal sealed class PostNotificationsPermission : BasePlatformPermission
    {
        /// <summary>
        /// One shared instance is passed to Essentials permission checks and requests.
        /// </summary>
        public static PostNotificationsPermission Instance { get; } = new ();

        public override (string androidPermission, bool isRuntime)[] RequiredPermissions
        {
            get
            {
                var permissions = new List<(string, bool)>();
                // true marks this as a runtime permission that must be requested while the app
                // runs rather than granted at install.
                permissions.Add(("android.permission.POST_NOTIFICATIONS", true));

                return permissions.ToArray();
            }
        }
    }
}
