/*
 * Picks between a singular and a plural format string for an integer count and caches the result.
 * The four settings are part of the cache key, so changing any of them gives a fresh result
 * instead of a stale cached one. Convert compares the count with 1 to choose the format, and
 * string.Format puts the count into it.
 */
using System;
using System.Globalization;

namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    public sealed class QuantityStringFormatConverter : GenericCacheValueConverter<int, string>
    {
        /// <summary>
        /// These backing fields are all folded into the cache key built by GetConvertKey.
        /// </summary>
        private bool isOneQuantityFormatted = true;
        private string noQuantityString = string.Empty;
        private string oneQuantityString = string.Empty;
        private string otherQuantityString = string.Empty;

        public bool IsOneQuantityFormatted
        {
            get => isOneQuantityFormatted;
            set => SetValue(ref isOneQuantityFormatted, value);
        }

        public string NoQuantityString
        {
            get => noQuantityString;
            set => SetValue(ref noQuantityString, value);
        }

        public string OneQuantityString
        {
            get => oneQuantityString;
            set => SetValue(ref oneQuantityString, value);
        }

        public string OtherQuantityString
        {
            get => otherQuantityString;
            set => SetValue(ref otherQuantityString, value);
        }

        protected override object GetConvertKey(int value, Type targetType, object parameter, CultureInfo culture)
        {
            // For example, a flag of true, an empty no-quantity string, "{0} item", "{0} items"
            // and a value of 3 give the key "True--{0} item-{0} items-3".
            return $"{IsOneQuantityFormatted}-{NoQuantityString}-{OneQuantityString}-{OtherQuantityString}-{value}";
        }

        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            string retVal;
            // Zero and negative counts go down the same branch as 1.
            if (value <= 1)
            {
                if (IsOneQuantityFormatted)
                {
                    // With "{0} item", a count of 1 gives "1 item", and 0 gives "0 item".
                    retVal = string.Format(OneQuantityString, value);
                }
                else
                {
                    // When formatting is off, the singular string is shown as it is, with no count
                    // in it.
                    retVal = OneQuantityString;
                }
            }
            else
            {
                // With "{0} items", a count of 3 gives "3 items".
                retVal = string.Format(OtherQuantityString, value);
            }

            return retVal;
        }

        protected override int ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
