/*
 * Flips a boolean in both directions, so binding to it shows the opposite of the source value.
 */
namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    using System;
    using System.Globalization;

    public sealed class InverseBooleanConverter : GenericValueConverter<bool, bool>
    {
        protected override bool Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return !value;
        }

        protected override bool ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return !value;
        }
    }
}
