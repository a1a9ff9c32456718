/*
 * Turns an int, long or double into display text and hides values that are zero or negative;
 * results are cached through the base converter.
 */
namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    using System;
    using System.Globalization;

    public sealed class NumberToStringConverter : GenericCacheValueConverter<IComparable, string>
    {
        protected override string Convert(IComparable value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = string.Empty;
            // Only positive numbers produce text: 0 or -3 give an empty string. Other IComparable
            // types, such as decimal, also give an empty string.
            if (value is int intValue)
            {
                result = intValue > 0 ? intValue.ToString() : string.Empty;
            }
            else if (value is long longValue)
            {
                result = longValue > 0 ? longValue.ToString() : string.Empty;
            }
            else if (value is double doubleValue)
            {
                // Doubles are written in the current culture, so 2.5 may show as "2,5".
                result = doubleValue > 0 ? doubleValue.ToString(CultureInfo.CurrentCulture) : string.Empty;
            }

            return result;
        }

        protected override IComparable ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back reads only whole numbers, and any text that does not parse returns
            // 0.
            var result = int.TryParse(value, out int intValue);
            if (result)
            {
                return intValue;
            }

            return 0;
        }
    }
}
