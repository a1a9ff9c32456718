/*
 * Shows a zero-based integer as a one-based string for a binding, and parses text back to an
 * integer; converted results are cached through the base converter.
 */
namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    using System;
    using System.Globalization;

    public sealed class IndexToStringConverter : GenericCacheValueConverter<int, string>
    {
        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            // Index 0 is shown as "1", and index 4 as "5".
            return string.Format("{0}", value + 1);
        }

        protected override int ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Any parse failure, including null or non-numeric text, is caught and yields 0.
                return int.Parse(value);
            }
            catch
            {
                return 0;
            }
        }
    }
}
