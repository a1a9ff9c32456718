/*
 * Extracts a file name's extension without the leading dot, caching results per name; there is no
 * conversion back.
 */
using System;
using System.Globalization;
using System.IO;

namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    public sealed class FileNameToFileExtension : GenericCacheValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            string fileExtension = string.Empty;
            if (value != null)
            {
                // For example, "report.final.pdf" gives ".pdf" here and "pdf" once the dot is
                // removed; a null name or one without an extension yields an empty string.
                fileExtension = Path.GetExtension(value);
                fileExtension = fileExtension?.Replace(".", string.Empty);
            }

            return fileExtension;
        }

        protected override string ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
