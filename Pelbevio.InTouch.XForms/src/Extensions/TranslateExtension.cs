/*
 * XAML markup extension that looks up Text as a key in the app's string resources. It uses the
 * culture from the ILocalize dependency, or the default thread UI culture when there is none, and
 * returns the key itself when no translation is found.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Extensions
{
   [ContentProperty(nameof(Text))]
   internal sealed class TranslateExtension : IMarkupExtension
   {
      private static string ResourceId { get; } = typeof(AppResources.Properties.Strings).FullName;

      /// <summary>
      /// DependencyService.Get is tried again while the cached value is null, so a service
      /// registered after this type loaded is still picked up.
      /// </summary>
      private static ILocalize Localize => localize ?? (localize = DependencyService.Get<ILocalize>());

      private static ResourceManager ResourceManager { get; } = new ResourceManager(ResourceId, typeof(AppResources.Properties.Strings).GetTypeInfo().Assembly);
      private static ILocalize localize = DependencyService.Get<ILocalize>();

      /// <summary>
      /// Read on every ProvideValue call, so a locale change applies to values provided afterwards.
      /// </summary>
      private static CultureInfo Culture => Localize?.GetCurrentCultureInfo() ?? CultureInfo.DefaultThreadCurrentUICulture;

      public string Text { get; set; }

      public object ProvideValue(IServiceProvider serviceProvider)
      {
         // Blank keys give an empty string without touching the resources.
         if (string.IsNullOrWhiteSpace(Text))
         {
            return string.Empty;
         }

         CultureInfo culture = Culture;
         string translation = null;

         // Any lookup exception is swallowed, and the key is then returned as the displayed text.
         try
         {
            translation = ResourceManager.GetString(Text, culture);
         }
         catch (Exception)
         {
         }

         if (translation == null)
         {
            translation = Text;
         }

         return translation;
      }
   }
}
