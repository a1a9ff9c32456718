/*
 * Turns plain text into HTML for display. It runs the text through optional address, phone and
 * email detection, then optional Markdown rendering, then fixed tag substitutions and optional
 * line-break handling. Each flag goes through SetValue and defaults to true. The flags are mixed
 * into the cache key, so cached output follows the current settings. ConvertBack is not supported
 * and throws.
 */
namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    using System;
    using System.Globalization;
    using Markdig;
    using Pelbevio.InTouch.XForms.Utils.Extensions;
    using Pelbevio.InTouch.XForms.Utils.Utilities.RegEx;

    public sealed class StringToHtmlDataConverter : GenericCacheValueConverter<string, string>
    {
        /// <summary>
        /// The pipeline is static and built once, so every instance shares it. It turns bare links
        /// into anchors, using https for www links, and adds extra emphasis forms and heading
        /// identifiers.
        /// </summary>
        private static readonly MarkdownPipeline pipeline = new MarkdownPipelineBuilder()
            .UseAutoLinks(new Markdig.Extensions.AutoLinks.AutoLinkOptions { UseHttpsForWWWLinks = true })
            .UseEmphasisExtras(Markdig.Extensions.EmphasisExtras.EmphasisExtraOptions.Strikethrough
                | Markdig.Extensions.EmphasisExtras.EmphasisExtraOptions.Subscript
                | Markdig.Extensions.EmphasisExtras.EmphasisExtraOptions.Superscript
                | Markdig.Extensions.EmphasisExtras.EmphasisExtraOptions.Inserted
                | Markdig.Extensions.EmphasisExtras.EmphasisExtraOptions.Marked)
            .UseAutoIdentifiers(Markdig.Extensions.AutoIdentifiers.AutoIdentifierOptions.Default)
            .Build();

        private bool detectPhoneNumbers = true;
        private bool detectEmails = true;
        private bool detectMarkdown = true;
        private bool isPreformatted = true;
        private bool detectAddress = true;

        public bool DetectAddresses
        {
            get => detectAddress;
            set => SetValue(ref detectAddress, value);
        }

        public bool DetectPhoneNumbers
        {
            get => detectPhoneNumbers;
            set => SetValue(ref detectPhoneNumbers, value);
        }

        public bool DetectEmails
        {
            get => detectEmails;
            set => SetValue(ref detectEmails, value);
        }

        public bool DetectMarkdown
        {
            get => detectMarkdown;
            set => SetValue(ref detectMarkdown, value);
        }

        public bool IsPreformatted
        {
            get => isPreformatted;
            set => SetValue(ref isPreformatted, value);
        }

        protected override object GetConvertKey(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // The key is the hash code of the base key followed by four of the flags, so outputs
            // for different flag settings are cached apart.
            return $"{base.GetConvertKey(value, targetType, parameter, culture)}-{DetectPhoneNumbers}-{DetectEmails}-{DetectMarkdown}-{IsPreformatted}".GetHashCode();
        }

        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each enabled step works on the output of the step before it, so the order of the
            // steps below decides what the later steps see.
            string result = value;

            if (DetectAddresses)
            {
                result = result.DetectAddresses();
            }

            if (DetectPhoneNumbers)
            {
                result = result.DetectPhoneNumbers();
            }

            if (DetectEmails)
            {
                result = result.DetectEmails();
            }

            if (DetectMarkdown)
            {
                try
                {
                    // The rendered HTML is trimmed, and the paragraph tags that wrap it are
                    // stripped from both ends. If rendering throws, the exception is swallowed and
                    // the text from the detection steps is kept.
                    result = Markdown.ToHtml(result, pipeline).Trim().TrimStart("<p>").TrimEnd("</p>");
                }
                catch
                {
                }
            }

            // These substitutions run whether or not Markdown was rendered. They turn highlighted
            // text into a yellow-backed span and block quotes into padded spans.
            result = result.Replace("<mark>", "<span style=\"background-color: yellow;\">");
            result = result.Replace("</mark>", "</span>");
            result = result.Replace("<blockquote>", "<span style=\"padding: 1px;\">");
            result = result.Replace("</blockquote>", "</span>");

            result = result.ReplaceSingleTags();

            if (IsPreformatted)
            {
                // When preformatted, every match of the preformatted pattern becomes a line break
                // tag.
                result = result.ReplaceAll(RegExUtility.PreformattedRegex, "<br />");
            }

            return result;
        }

        protected override string ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
