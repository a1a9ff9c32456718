/*
 * Formats a DateTime for display with configurable patterns, optionally showing localized
 * today/tomorrow text or only the time for today's dates. The base class caches results under a
 * key that includes the current day. Converting back parses text with the given culture and
 * returns UTC.
 */
using System;
using System.Globalization;
using Pelbevio.InTouch.XForms.AppResources.Properties;

namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    public sealed class DateTimeFormatConverter : GenericCacheValueConverter<DateTime, string>
    {
        private string dateTimeFormat = string.Empty;
        private string timeFormat = string.Empty;
        private bool hideDatePartIfToday;
        private bool hideDatePartIfTomorrow;

        public string DateTimeFormat
        {
            get { return dateTimeFormat; }
            set { SetValue(ref dateTimeFormat, value ?? string.Empty, "DateTimeFormat"); }
        }

        public bool HideDatePartIfToday
        {
            get { return hideDatePartIfToday; }
            set { SetValue(ref hideDatePartIfToday, value, "HideDatePartIfToday"); }
        }

        public bool HideDatePartIfTomorrow
        {
            get { return hideDatePartIfTomorrow; }
            set { SetValue(ref hideDatePartIfTomorrow, value, "HideDatePartIfTomorrow"); }
        }

        public string TimeFormat
        {
            get { return timeFormat; }
            set { SetValue(ref timeFormat, value ?? string.Empty, "TimeFormat"); }
        }

        protected override object GetConvertKey(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            // Using today's date as key to make sure we flush the cache when the date has changed.
            return string.Format("{0}-{1}", DateTime.Today.Ticks, value.Ticks);
        }

        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            // UTC values are shown in local time; Local and Unspecified values are used as they
            // are.
            if (value.Kind == DateTimeKind.Utc)
            {
                value = value.ToLocalTime();
            }

            string formattedDateTime;

            // The Today and Tomorrow labels need both flags set. HideDatePartIfTomorrow alone has
            // no effect, and a tomorrow date then uses the full format.
            if (DateTime.Today.Equals(value.Date) && HideDatePartIfToday && HideDatePartIfTomorrow)
            {
                formattedDateTime = Strings.Today;
            }
            else if (DateTime.Today.AddDays(1).Equals(value.Date) && HideDatePartIfToday && HideDatePartIfTomorrow)
            {
                formattedDateTime = Strings.Tomorrow;
            }
            else if (DateTime.Today.Equals(value.Date) && HideDatePartIfToday)
            {
                // Reached for today's date only when HideDatePartIfToday is set without
                // HideDatePartIfTomorrow; a blank TimeFormat falls back to the culture's short
                // time pattern.
                string timeFormatToUse = string.IsNullOrWhiteSpace(TimeFormat) ? culture.DateTimeFormat.ShortTimePattern : TimeFormat;
                formattedDateTime = value.ToString(timeFormatToUse, culture);
            }
            else
            {
                // A blank DateTimeFormat falls back to the culture's short date and short time
                // patterns, joined by a space.
                string dateTimeFormatToUse = string.IsNullOrWhiteSpace(DateTimeFormat) ? string.Join(" ", culture.DateTimeFormat.ShortDatePattern, culture.DateTimeFormat.ShortTimePattern) : DateTimeFormat;
                // Four-digit years are shortened in every format, custom ones included:
                // "dd.MM.yyyy HH:mm" becomes "dd.MM.yy HH:mm".
                dateTimeFormatToUse = dateTimeFormatToUse.Replace("yyyy", "yy");

                formattedDateTime = value.ToString(dateTimeFormatToUse, culture);
            }

            return formattedDateTime;
        }

        protected override DateTime ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // A parsed value without an offset is treated as local time when converted to UTC.
            return DateTime.Parse(value, culture).ToUniversalTime();
        }
    }
}
