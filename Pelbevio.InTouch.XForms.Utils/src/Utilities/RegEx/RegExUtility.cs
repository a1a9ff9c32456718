using System.Text.RegularExpressions;

namespace Pelbevio.InTouch.XForms.Utils.Utilities.RegEx
{
    /// <summary>
    /// Patterns of the HTML text conversion.
    /// </summary>
    public static class RegExUtility
    {
        /// <summary>
        /// A line break of any platform.
        /// </summary>
        public static readonly Regex PreformattedRegex = new Regex(@"\r\n|\r|\n", RegexOptions.Compiled);

        public static readonly Regex EmailRegex = new Regex(@"[\w.%+-]+@[\w-]+(\.[\w-]+)*\.[A-Za-z]{2,}", RegexOptions.Compiled);

        /// <summary>
        /// At least six digits, with an optional leading + and single spaces, dashes, slashes,
        /// dots or parentheses between them.
        /// </summary>
        public static readonly Regex PhoneNumberRegex = new Regex(@"(?<![\w@/.])\+?\(?\d(?:[ ()./-]?\d){5,}(?![\w@])", RegexOptions.Compiled);

        public static readonly Regex WebAddressRegex = new Regex(@"\b(?:https?://|www\.)[^\s<>""]*[^\s<>"".,;:!?)]", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// A link with its text, or any other tag.
        /// </summary>
        public static readonly Regex TagOrLinkRegex = new Regex(@"(<a\b[^>]*>.*?</a>|<[^>]+>)", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// A void element left open, e.g. &lt;br&gt; or &lt;img src="x"&gt;.
        /// </summary>
        public static readonly Regex SingleTagRegex = new Regex(@"<(br|hr|img|input|meta|link|col|wbr)\b([^>]*?)\s*/?>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
    }
}
