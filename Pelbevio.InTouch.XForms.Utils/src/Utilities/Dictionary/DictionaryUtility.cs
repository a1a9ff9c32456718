using System.Collections.Generic;
using Pelbevio.InTouch.XForms.Utils.Utilities.Platform;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils.Utilities.Dictionary
{
    /// <summary>
    /// Utility class for dictionary values.
    /// </summary>
    public static class DictionaryUtility
    {
        /// <summary>
        /// Tries to resolve a given key from a dictionary.
        /// </summary>
        /// <typeparam name="T">The type of the parameter to search for.</typeparam>
        /// <param name="dictionary">The dictionary to search in.</param>
        /// <param name="key">The key to search for.</param>
        /// <param name="defaultValue">The value to return as a default.</param>
        /// <param name="platform">The platform to search for. Using platform dependent value.</param>
        /// <returns>Returns the found value or a default value.</returns>
        public static T ResolveValueFromDictionary<T>(this IDictionary<string, object> dictionary, string key, T defaultValue, string? platform = null)
        {
            try
            {
                string newKey = key ?? string.Empty;

                // A missing key or null dictionary yields defaultValue itself, which then passes
                // the T check and is returned.
                object? resultObject = dictionary != null && dictionary.ContainsKey(newKey) ? dictionary[newKey] : (object?)defaultValue;

                if (resultObject is T type)
                {
                    return type;
                }

                // Settings stored per platform are unwrapped here, so callers can ask for T
                // without knowing how the entry was declared.
                if (resultObject is OnPlatform<T> onPlatform)
                {
                    platform = string.IsNullOrWhiteSpace(platform) ? Device.RuntimePlatform : platform.Trim();
                    return PlatformUtility.GetValueForPlatform(onPlatform, platform);
                }

                return defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
