/*
 * Shortens a string to a character limit given as the converter parameter and adds an ellipsis.
 * The limit is part of the cache key, so the same text cut to different lengths is cached
 * separately.
 */
using System;
using System.Globalization;

namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    public sealed class TextToTruncateText : GenericCacheValueConverter<string, string>
    {
        protected override object GetConvertKey(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null parameter means int.MaxValue, so in practice nothing is cut.
            var length = parameter != null ? System.Convert.ToInt32(parameter) : int.MaxValue;
            return $"{value}-{length}";
        }

        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            string retVal;
            var length = parameter != null ? System.Convert.ToInt32(parameter) : int.MaxValue;
            // The check is strict: with a limit of 5, "hello" gives "hello...", while "hi" stays
            // "hi".
            if (value.Length < length)
            {
                retVal = value;
            }
            else
            {
                retVal = value.Substring(0, length) + "...";
            }

            return retVal;
        }

        protected override string ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
