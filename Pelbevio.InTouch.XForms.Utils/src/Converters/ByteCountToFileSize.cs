/*
 * Formats an int byte count as a short size string in B, KB or MB using 1024-based units; results
 * are cached per count and there is no conversion back.
 */
using System;
using System.Globalization;

namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    public sealed class ByteCountToFileSize : GenericCacheValueConverter<int, string>
    {
        private const int KiloByte = 1024;
        /// <summary>
        /// 1024 * 1024.
        /// </summary>
        private const int MegaByte = 1048576;

        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            string result;
            // The "##.##" format gives up to two decimals with no trailing zeros and follows the
            // current culture, not the culture argument. For example, 2621440 gives "2.5 MB" and
            // 1536 gives "1.5 KB"; negative counts fall to the bytes branch.
            if (value >= MegaByte)
            {
                result = string.Format("{0:##.##}", (double)value / MegaByte) + " MB";
            }
            else if (value >= KiloByte)
            {
                result = string.Format("{0:##.##}", (double)value / KiloByte) + " KB";
            }
            else
            {
                result = value.ToString() + " B";
            }

            return result;
        }

        protected override int ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
