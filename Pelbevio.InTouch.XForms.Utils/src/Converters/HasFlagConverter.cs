/*
 * Tells whether a bound enum value contains the flags given as converter parameter; there is no
 * conversion back.
 */
using System;
using System.Globalization;

namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    public class HasFlagConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both must be enums of the same type, since Enum.HasFlag throws on a type mismatch;
            // anything else yields false. A zero parameter always gives true.
            if (value is Enum && parameter is Enum && value.GetType() == parameter.GetType())
            {
                return ((Enum)value).HasFlag((Enum)parameter);
            }

            return false;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
