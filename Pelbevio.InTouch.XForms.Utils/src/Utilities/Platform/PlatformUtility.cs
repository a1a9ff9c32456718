using System.Linq;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils.Utilities.Platform
{
    /// <summary>
    /// Utility class for platform specific values.
    /// </summary>
    public static class PlatformUtility
    {
        /// <summary>
        /// Gets a platform specific value for a given specific platform.
        /// </summary>
        /// <typeparam name="T">The type of the parameter to search for.</typeparam>
        /// <param name="onPlatform">The platform dependent value.</param>
        /// <param name="platform">The platform to get the specific value for.</param>
        /// <returns>Returns a difference value for each of the registered platform or if no such is found the default value.</returns>
        public static T GetValueForPlatform<T>(OnPlatform<T> onPlatform, string? platform = null)
        {
            // Stays default when onPlatform is null, or when a matched entry's value is neither
            // null nor a T.
            T value = default!;

            if (onPlatform != null)
            {
                // A null Platforms list compares false here, so it falls to the lookup branch,
                // where the null-conditional chain yields null and Default is returned.
                if (onPlatform.Platforms?.Count <= 0)
                {
                    value = Device.OnPlatform(onPlatform.iOS, onPlatform.Android, onPlatform.WinPhone);
                }
                else
                {
                    platform = string.IsNullOrWhiteSpace(platform) ? Device.RuntimePlatform : platform.Trim();

                    // Matches by Contains, so the first entry whose platform list holds the name
                    // wins. Order of the entries decides ties.
                    object? currentValue = onPlatform.Platforms?.Where(on => on.Platform?.Contains(platform) ?? false).FirstOrDefault()?.Value;

                    if (currentValue is T t)
                    {
                        value = t;
                    }

                    // A match holding a value of another type leaves value at default rather than
                    // falling back to Default.
                    if (currentValue == null)
                    {
                        value = onPlatform.Default;
                    }
                }
            }

            return value;
        }
    }
}
