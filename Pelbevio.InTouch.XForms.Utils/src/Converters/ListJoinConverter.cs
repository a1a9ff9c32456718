/*
 * Joins a sequence of strings into one string for display; converting back is not supported and
 * throws.
 */
namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    public sealed class ListJoinConverter : GenericValueConverter<IEnumerable<string>, string>
    {
        /// <summary>
        /// Defaults to the platform newline, so each item appears on its own line unless another
        /// separator is set.
        /// </summary>
        public string Separator { get; set; } = Environment.NewLine;

        protected override string Convert(IEnumerable<string> value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null sequence yields an empty string rather than an exception.
            if (value is { } lst)
            {
                return string.Join(Separator, lst);
            }

            return string.Empty;
        }

        protected override IEnumerable<string> ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
