/*
 * Reports whether a collection is long enough to hold an item at the index given as parameter;
 * results are not cached, so changes to the same collection show on every call.
 */
using System;
using System.Collections;
using System.Globalization;

namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    public sealed class CollectionItemIndexToIsItemAtIndexConverter : GenericValueConverter<ICollection, bool>
    {
        protected override bool Convert(ICollection value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter goes through Convert.ToInt32, so a string such as "2" works: three
            // items give true, two give false.
            return value != null && System.Convert.ToInt32(parameter) < value.Count;
        }

        protected override ICollection ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
