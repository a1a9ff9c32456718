/*
 * Maps a bool to one of two configurable values of type T and back. The base class caches results
 * per bool, so there are at most two forward entries.
 */
using System;
using System.Globalization;

namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    public sealed class BooleanToConverter<T> : GenericCacheValueConverter<bool, T>
    {
        public T TrueValue { get; set; }

        public T FalseValue { get; set; }

        protected override T Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value)
            {
                return TrueValue;
            }
            else
            {
                return FalseValue;
            }
        }

        protected override bool ConvertBack(T value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a value equal to TrueValue maps back to true; FalseValue and any other value
            // give false.
            if (value.Equals(TrueValue))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
