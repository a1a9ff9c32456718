/*
 * Turns a StringType into display text. Yes and No come from the app's string resources, Loading
 * and Unloading are fixed English words, and every other type gives its enum member name.
 */
using Android.App;
using Pelbevio.InTouch.Contracts.Presentation;

namespace Pelbevio.InTouch.Presentation.M4A
{
    /// <summary>The texts of the string types, for the views that show them.</summary>
    public static class LocalStringProvider
    {
        public static string GetString(StringType stringType)
        {
            switch (stringType)
            {
                case StringType.YES:
                    return Application.Context.GetString(Resource.String.Dialog_Yes);
                case StringType.NO:
                    return Application.Context.GetString(Resource.String.Dialog_No);
                case StringType.Loading:
                    return "Loading";
                case StringType.Unloading:
                    return "Unloading";
                // Any member not listed above is shown as its own identifier.
                default:
                    return stringType.ToString();
            }
        }
    }
}
