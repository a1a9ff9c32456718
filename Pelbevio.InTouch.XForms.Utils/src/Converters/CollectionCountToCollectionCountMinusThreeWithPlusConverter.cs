/*
 * Produces an overflow label such as "+2" for collections with more than three items, and an empty
 * string otherwise.
 */
using System;
using System.Collections;
using System.Globalization;

namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    public sealed class CollectionCountToCollectionCountMinusThreeWithPlusConverter : GenericCacheValueConverter<ICollection, string>
    {
        private const string Plus = "+";

        /// <summary>
        /// The cache is keyed by item count, not by collection instance, so the same collection
        /// growing or shrinking gets a fresh result; null counts as zero.
        /// </summary>
        protected override object GetConvertKey(ICollection value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.Count ?? 0;
        }

        protected override string Convert(ICollection value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;

            // For example, five items give "+2"; null, or up to three items, leaves the result
            // empty.
            if (value != null && value.Count > 3)
            {
                result = Plus + (value.Count - 3).ToString();
            }

            return result;
        }

        protected override ICollection ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
