/*
 * Tests whether a bound value equals the converter parameter and returns the result as a boolean.
 */
namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    using System;
    using System.Globalization;

    public sealed class ToBoolConverter<T> : GenericValueConverter<T, bool>
    {
        protected override bool Convert(T value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value with a null parameter counts as a match.
            if (value == null && parameter == null)
            {
                return true;
            }

            // The parameter's runtime type must be exactly T, so a string "1" compared with an int
            // value of 1 gives false.
            return parameter != null && typeof(T) == parameter.GetType() && object.Equals(value, parameter);
        }

        protected override T ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
