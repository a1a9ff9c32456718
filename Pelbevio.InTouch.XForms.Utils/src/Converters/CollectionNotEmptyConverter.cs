/*
 * Reports whether a sequence has at least one element by asking its enumerator for a single item;
 * results are not cached.
 */
using System;
using System.Collections;
using System.Globalization;

namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    public sealed class CollectionNotEmptyConverter : GenericValueConverter<IEnumerable, bool>
    {
        protected override bool Convert(IEnumerable value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Only the first MoveNext is needed, so long or countless sequences are never
                // fully walked. The enumerator is disposed when it implements IDisposable, as
                // generic enumerators do.
                IEnumerator enumerator = value.GetEnumerator();
                try
                {
                    return enumerator.MoveNext();
                }
                finally
                {
                    (enumerator as IDisposable)?.Dispose();
                }
            }
            else
            {
                return false;
            }
        }

        protected override IEnumerable ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
