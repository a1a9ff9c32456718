/*
 * Bridges the untyped converter base to strongly typed Convert and ConvertBack methods that
 * subclasses implement.
 */
using System;
using System.Globalization;

namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    public abstract class GenericValueConverter<T, TK> : BaseValueConverter
    {
        protected abstract TK Convert(T value, Type targetType, object parameter, CultureInfo culture);

        protected abstract T ConvertBack(TK value, Type targetType, object parameter, CultureInfo culture);

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            T typedValue = default(T);

            // Null or a value of another type becomes default(T), so a subclass gets null for
            // reference types and zero or false for value types instead of an exception.
            if (value is T v)
            {
                typedValue = v;
            }

            return Convert(typedValue, targetType, parameter, culture);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TK typedValue = default(TK);

            if (value is TK v)
            {
                typedValue = v;
            }

            return ConvertBack(typedValue, targetType, parameter, culture);
        }
    }
}
