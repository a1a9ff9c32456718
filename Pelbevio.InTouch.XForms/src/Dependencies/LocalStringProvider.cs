/*
 * Maps each StringType value to its localized text in the app's string resources, for callers that
 * only know the enum.
 */
using Pelbevio.InTouch.Contracts.Presentation;

namespace Pelbevio.InTouch.XForms.Dependencies
{
   internal class LocalStringProvider : ILocalStringProvider
   {
      public string GetString(StringType stringType)
      {
         switch (stringType)
         {
            case StringType.LoadPoint:
               return AppResources.Properties.Strings.Station_Loading_Point;
            case StringType.UnloadPoint:
               return AppResources.Properties.Strings.Station_Unloading_Point;
            case StringType.Yes:
               return AppResources.Properties.Strings.Station_Yes;
            case StringType.No:
               return AppResources.Properties.Strings.Station_No;
            // Values without a mapping yield an empty string instead of throwing.
            default:
               return string.Empty;
         }
      }
   }
}
