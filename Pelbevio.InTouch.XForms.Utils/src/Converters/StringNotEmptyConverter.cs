/*
 * Reports whether a string holds visible text; results are cached through the base converter.
 */
namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    using System;
    using System.Globalization;

    public sealed class StringNotEmptyConverter : GenericCacheValueConverter<string, bool>
    {
        protected override bool Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, empty and whitespace-only strings all give false.
            return !string.IsNullOrWhiteSpace(value);
        }

        protected override string ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
