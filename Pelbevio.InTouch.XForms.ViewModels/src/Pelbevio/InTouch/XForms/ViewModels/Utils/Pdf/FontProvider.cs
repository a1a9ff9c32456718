namespace Pelbevio.InTouch.XForms.ViewModels.Utils.Pdf
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using PdfSharpCore.Fonts;
    using Pelbevio.InTouch.XForms.AppResources;

    /// <summary>
    /// Simple pdf specific font helper class.
    /// </summary>
    internal sealed class FontProvider : IFontResolver
    {
        /// <summary>
        /// Family name used both as default and as prefix of every key in Fonts.
        /// </summary>
        private const string FONT_OPEN_SANS = "OpenSans";

        /// <summary>
        /// Gets the default font name.
        /// </summary>
        /// <value>
        /// The default font name.
        /// </value>
        public string DefaultFontName => FONT_OPEN_SANS;

        /// <summary>
        /// Gets the suffixes of the fonts.
        /// </summary>
        /// <value>
        /// The suffixes of the fonts.
        /// </value>
        public static readonly string[] FontSuffixes = new string[] { "-Regular", "-Bold", "-Italic", "-Bold-Italic" };

        /// <summary>
        /// Gets the fonts.
        /// </summary>
        /// <value>
        /// The fonts.
        /// </value>
        public static readonly Dictionary<string, string> Fonts = new Dictionary<string, string>()
        {
            { FONT_OPEN_SANS + "-Regular", "Pelbevio.InTouch.XForms.AppResources.Assets.Fonts.OpenSans-Regular.ttf" },
            { FONT_OPEN_SANS + "-Bold", "Pelbevio.InTouch.XForms.AppResources.Assets.Fonts.OpenSans-Bold.ttf" },
            { FONT_OPEN_SANS + "-Italic", "Pelbevio.InTouch.XForms.AppResources.Assets.Fonts.OpenSans-Italic.ttf" },
            { FONT_OPEN_SANS + "-Bold-Italic", "Pelbevio.InTouch.XForms.AppResources.Assets.Fonts.OpenSans-Bold-Italic.ttf" },
        };

        /// <summary>
        /// Gets the font bytes by filename.
        /// </summary>
        /// <param name="faceName">The filename of the font resource.</param>
        /// <returns>
        /// The bytes of the font file.
        /// </returns>
        public byte[] GetFont(string faceName)
        {
            try
            {
                // Fonts are embedded in the assembly holding EmbeddedResources, so resource names
                // carry that assembly's namespace.
                var thisAssembly = typeof(EmbeddedResources).GetTypeInfo().Assembly;
                // Keys must equal the face names built in ResolveTypeface; any other name yields
                // null.
                if (Fonts.TryGetValue(faceName, out var fontPath))
                {
                    // Null when no resource has this name, which also ends in a null result.
                    var stream = thisAssembly.GetManifestResourceStream(fontPath);
                    if (stream != null)
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            using (var memoryStream = new MemoryStream())
                            {
                                // The reader is only used for its base stream; bytes are copied
                                // raw, with no text decoding.
                                reader.BaseStream.CopyTo(memoryStream);
                                return memoryStream.ToArray();
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any read failure is reported as null rather than thrown to the PDF renderer.
                return null;
            }

            return null;
        }

        /// <summary>
        /// Resolves the typeface.
        /// </summary>
        /// <param name="familyName">Name of the family.</param>
        /// <param name="isBold">if set to <c>true</c> [is bold].</param>
        /// <param name="isItalic">if set to <c>true</c> [is italic].</param>
        /// <returns>
        /// The font resolver information.
        /// </returns>
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            // Index is bold + 2 * italic, matching the FontSuffixes order: bold only gives 1
            // ("-Bold"), italic only 2 ("-Italic"), both 3 ("-Bold-Italic"). Keep both arrays in
            // this order.
            return new FontResolverInfo(familyName + FontSuffixes[Convert.ToInt32(isBold) + 2 * Convert.ToInt32(isItalic)]);
        }
    }
}
