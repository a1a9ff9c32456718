/*
 * Supplies .NET date and time format strings chosen from the exact name of the current culture.
 * Each property reads the culture afresh on every access, so a culture change applies to the next
 * read.
 */
using System.Globalization;

namespace Pelbevio.InTouch.XForms.Utils.Formatting
{
    public static class CustomFormats
    {
        public static string ShortTimeFormat
        {
            get
            {
                // Only the listed culture names get the 12-hour clock with an AM/PM designator;
                // for example, en-US yields "hh:mm tt", so 14:05 shows as 02:05 PM. Any other name
                // gets the 24-hour "HH:mm", including the neutral "en" and cultures such as
                // "de-DE".
                switch (CultureInfo.CurrentCulture.Name)
                {
                    case "en-AU":
                    case "en-BZ":
                    case "en-CA":
                    case "en-CB":
                    case "en-IE":
                    case "en-JM":
                    case "en-NZ":
                    case "en-PH":
                    case "en-ZA":
                    case "en-ZW":
                    case "en-TT":
                    case "en-GB":
                    case "en-US":
                        return "hh:mm tt";

                    default:
                        return "HH:mm";
                }
            }
        }

        public static string ShortDateTimeFormat
        {
            get
            {
                // The same culture list selects month-first dates with dashes and a 12-hour time.
                // Every other culture gets two-digit day, month and year separated by dots,
                // followed by a 24-hour time.
                switch (CultureInfo.CurrentCulture.Name)
                {
                    case "en-AU":
                    case "en-BZ":
                    case "en-CA":
                    case "en-CB":
                    case "en-IE":
                    case "en-JM":
                    case "en-NZ":
                    case "en-PH":
                    case "en-ZA":
                    case "en-ZW":
                    case "en-TT":
                    case "en-GB":
                    case "en-US":
                        return "MM-dd-yy hh:mm tt";

                    default:
                        return "dd.MM.yy HH:mm";
                }
            }
        }
    }
}
