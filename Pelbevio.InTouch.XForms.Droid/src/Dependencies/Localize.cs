/*
 * Sets a culture on the calling thread and as the process default, and reads the current culture
 * by passing the Android default locale's string form to the inherited
 * GetCurrentCultureInfoInternal.
 */
using System.Globalization;
using System.Threading;
using Java.Util;
using Pelbevio.InTouch.XForms.Dependencies;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies
{
    internal sealed class Localize : AbstractLocalize
    {
        public override void SetLocale(CultureInfo cultureInfo)
        {
            if (cultureInfo == null)
            {
                return;
            }

            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
            // The default properties also cover threads that never set their own culture, not only
            // this one.
            CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
        }

        public override CultureInfo GetCurrentCultureInfo()
        {
            return GetCurrentCultureInfoInternal(Locale.Default.ToString());
        }
    }
}
