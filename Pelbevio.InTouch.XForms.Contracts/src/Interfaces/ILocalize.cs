/*
 * Reads the current CultureInfo and sets a new one.
 */
using System.Globalization;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo cultureInfo);
    }
}
