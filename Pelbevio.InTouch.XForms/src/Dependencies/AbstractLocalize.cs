using System.Collections.Concurrent;
using System.Globalization;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Localizations;

namespace Pelbevio.InTouch.XForms.Dependencies
{
   /// <summary>
   /// Maps platform locale names to .NET cultures, caching each result per normalized name.
   /// </summary>
   public abstract class AbstractLocalize : ILocalize
   {
      private const string DefaultLanguageCode = "en";

      private readonly ConcurrentDictionary<string, CultureInfo> platformLocaleToCultureInfos = new ConcurrentDictionary<string, CultureInfo>();

      public abstract CultureInfo GetCurrentCultureInfo();

      public abstract void SetLocale(CultureInfo cultureInfo);

      /// <summary>
      /// Blank input gives "en"; unmapped names pass through unchanged.
      /// </summary>
      protected static string ToDotnetLanguage(string platformLanguage)
      {
         string netLanguage;

         // On iOS, language codes look like this: ms-BN
         // On Android, language codes look like this: ms-BN, ms-MY and ms-SG
         // But NET Languages are: ms. So, we need to convert to its equivalent.
         // Fortunately the platform ones look like NetCodes + sufix.
         // So far, the exceptions I have found are: in android: Indonesian: in-ID, but in .Net is id-ID.
         // Also, in Portuguese for android have: pt-BR and pt-PT and .Net pt-BR and pt
         switch (platformLanguage)
         {
            case "ms-BN":
            case "ms-MY":
            case "ms-SG":
               netLanguage = "ms";
               break;
            case "in-ID":
               netLanguage = "id-ID";
               break;
            case "gsw-CH":
               netLanguage = "de-CH";
               break;
            default:
               netLanguage = platformLanguage;
               break;
         }

         return string.IsNullOrWhiteSpace(netLanguage) ? DefaultLanguageCode : netLanguage;
      }

      /// <summary>
      /// Second attempt using only the language part, after the full name was rejected.
      /// </summary>
      protected virtual string ToDotnetFallbackLanguage(PlatformCulture platformCulture)
      {
         string netLanguage;

         // In case the language was not recognized with full code (Culture+Locale), we try again only with the code.
         // For example: iOS has gsw-CH as a language code (that is alemannish),
         // but dotNet only understands de-CH.
         // For a PlatformCulture, remove the chars after -, if any, and try recognizing only with the code.
         // The first test case is the iOS-like that is exactly the same on .Net, so we force it to be recognized:
         if (platformCulture.LanguageCode == "gsw")
         {
            netLanguage = "de-CH";
         }
         else
         {
            netLanguage = platformCulture.LanguageCode;
         }

         return netLanguage;
      }

      /// <summary>
      /// Android style underscores are turned into dashes before mapping, so "pt_BR" is looked up
      /// as "pt-BR".
      /// </summary>
      protected CultureInfo GetCurrentCultureInfoInternal(string platformLocale = DefaultLanguageCode)
      {
         string platformLocaleOrDefault = string.IsNullOrWhiteSpace(platformLocale) ? DefaultLanguageCode : ToDotnetLanguage(platformLocale.Replace("_", "-"));

         // The cache key is the mapped name, so every fallback result is cached too and later
         // calls skip the failing constructors.
         if (!platformLocaleToCultureInfos.TryGetValue(platformLocaleOrDefault, out CultureInfo result))
         {
            try
            {
               result = new CultureInfo(platformLocaleOrDefault);
            }
            catch (CultureNotFoundException)
            {
               try
               {
                  result = new CultureInfo(ToDotnetFallbackLanguage(new PlatformCulture(platformLocaleOrDefault)));
               }
               catch (CultureNotFoundException)
               {
                  // Last resort, so this method only returns a culture and never throws
                  // CultureNotFoundException.
                  result = new CultureInfo(DefaultLanguageCode);
               }
            }

            // TryAdd keeps whichever thread cached first; a concurrent miss only builds a
            // duplicate that is thrown away.
            _ = platformLocaleToCultureInfos.TryAdd(platformLocaleOrDefault, result);
         }

         return result;
      }
   }
}
