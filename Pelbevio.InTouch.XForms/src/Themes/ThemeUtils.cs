/*
 * Switches the app's colors by rewriting entries in the application-wide ResourceDictionary. A
 * dark or light theme dictionary maps each target key to a DynamicResource naming a source key,
 * and ApplyTheme copies the source entry's value into the target entry. Pairs that are blank or
 * missing from the application dictionary are logged and skipped. Afterwards the same theme is
 * passed to the injected platform helper.
 */
namespace Pelbevio.InTouch.XForms.Themes
{
    using System;

    using Pelbevio.InTouch.XForms.Contracts.Interfaces;
    using Pelbevio.InTouch.XForms.Themes;
    using Pelbevio.Mobile.Contracts.Logger;
    using Pelbevio.Mobile.Common.Logger;

    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    /// <summary>
    /// Implementation of the <see cref="IThemeUtils"/> interface used to switch between themes.
    /// </summary>
    internal sealed class ThemeUtils : IThemeUtils
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ThemeUtils));

        private readonly IPlatformThemeUtils platformThemeUtils;

        /// <summary>
        /// Initializes a new instance of the <see cref="ThemeUtils"/> class.
        /// </summary>
        /// <param name="platformThemeUtils">An instance of <see cref="IPlatformThemeUtils"/>.</param>
        public ThemeUtils(IPlatformThemeUtils platformThemeUtils)
        {
            this.platformThemeUtils = platformThemeUtils;
        }

        /// <summary>
        /// Applies the provided theme.
        /// </summary>
        /// <param name="theme">The theme to apply.</param>
        public void ApplyTheme(Theme theme)
        {
            // Any value other than Dark, including an undefined enum value, falls back to
            // LightTheme.
            ResourceDictionary resourcesContainingDynamicResources = theme switch
            {
                Theme.Dark => new DarkTheme(),
                Theme.Light => new LightTheme(),
                _ => new LightTheme()
            };

            // A missing current application and missing Resources both give null here, and either
            // aborts before the platform helper is called.
            var appResourceDictionary = Application.Current?.Resources;
            if (appResourceDictionary is null)
            {
                log.Warn($"Can't apply the selected theme ({theme}) because the application's {nameof(ResourceDictionary)} is null.");
                return;
            }

            foreach (var kvp in resourcesContainingDynamicResources)
            {
                var key = kvp.Key;
                // A value that is not a DynamicResource yields a null source key, so the check
                // below skips it.
                var resourceKey = (kvp.Value as DynamicResource)?.Key;

                if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(resourceKey))
                {
                    log.Warn($"The key-value-pair of theme '{theme}' is invalid: key='{key}', value='{resourceKey}'.");
                    continue;
                }

                // The target key must already exist, so this method only overwrites entries and
                // never adds them.
                if (!appResourceDictionary.ContainsKey(key))
                {
                    log.Warn($"The application's {nameof(ResourceDictionary)} does not contain a matching entry for key '{key}'.");
                    continue;
                }

                if (!appResourceDictionary.ContainsKey(resourceKey))
                {
                    log.Warn($"The application's {nameof(ResourceDictionary)} does not contain a matching entry for key '{resourceKey}'.");
                    continue;
                }

                try
                {
                    // Copies the current value rather than a link. For example, a pair mapping
                    // "PageBackground" to "DarkGray" stores DarkGray's value under PageBackground,
                    // which updates consumers bound dynamically to PageBackground.
                    appResourceDictionary[key] = appResourceDictionary[resourceKey];
                }
                catch (NullReferenceException e)
                {
                    log.Error($"{nameof(ThemeUtils)}.{nameof(this.ApplyTheme)}(): An exception of type {e.GetType().Name} has been thrown while exchanging the value associated with key '{key}' with the value associated with key '{resourceKey}' in the application's {typeof(ResourceDictionary).Name}.", e);
                }
            }

            // Reached whenever the application dictionary exists, even if every pair was skipped.
            this.platformThemeUtils.ApplyTheme(theme);
        }
    }
}
