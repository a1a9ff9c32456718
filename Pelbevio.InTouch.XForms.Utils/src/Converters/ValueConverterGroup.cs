/*
 * Chains value converters in list order, so each converter's output becomes the next one's input.
 * A comma-separated string parameter is split into one parameter per converter, matched by
 * position.
 */
namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Xamarin.Forms;

    public sealed class ValueConverterGroup : List<IValueConverter>, IValueConverter
    {
        /// <summary>
        /// The pattern splits on commas not preceded by a backslash, so "a,b\,c" becomes "a" and
        /// "b\,c".
        /// </summary>
        private static readonly Regex splitRegex = new Regex("(?<!\\\\),", RegexOptions.Compiled);

        /// <summary>
        /// The split list is kept between calls. A call whose parameter is not a string reuses the
        /// list from the previous string parameter.
        /// </summary>
        private List<string> parameters;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter is string)
            {
              parameters = splitRegex.Split(parameter.ToString()).ToList();
            }

            return this.Aggregate(
                value,
                (current, converter) => converter.Convert(current, targetType, GetParameter(converter), culture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private string GetParameter(IValueConverter converter)
        {
            if (!parameters?.Any() ?? true)
            {
                return null;
            }

            var converterIndex = IndexOf(converter);

            try
            {
                // Regex.Unescape turns "b\,c" into "b,c". A converter with no matching entry
                // raises an index error, which is caught and gives null.
                return Regex.Unescape(parameters[converterIndex]);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
