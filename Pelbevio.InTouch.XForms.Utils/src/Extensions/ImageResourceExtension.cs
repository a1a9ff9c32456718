/*
 * Turns a resource name or file path into a Xamarin.Forms ImageSource, either from XAML through
 * ProvideValue or from code through the string extension method. Both routes end in the static
 * GetResource. GetResource builds a file source, or a stream source whose stream comes from the
 * assembly FindAssembly picks. A name ending in .svg, or the Svg type, then wraps that source in
 * an SvgImageSource that can carry a tint replacement for black.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Utils.Extensions
{
    /// <summary>
    /// Image of an embedded resource or a file, e.g. {ImageResource Source=Pelbevio...svg,
    /// ResourceType=Svg, TintColor=...}. SVG images become SvgImageSource, whose black is drawn
    /// in the tint colour.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public sealed class ImageResourceExtension : IMarkupExtension<ImageSource>
    {
        /// <summary>
        /// Several members are aliases that share a value, so Png and Embedded act exactly like
        /// Resource. Only File and Svg change the path through GetResource; Svg still reads an
        /// embedded resource stream.
        /// </summary>
        public enum ImageResourceType
        {
            /// <summary>Embedded resource; a name ending in .svg gives an SVG image.</summary>
            Resource,
            Svg,
            File,
            Embedded = Resource,
            Png = Resource,
            SVG = Svg,
            SvgResource = Svg,
            Disk = File,
        }

        public string Source { get; set; }

        public Color TintColor { get; set; }

        public string AssemblyName { get; set; }

        public ImageResourceType ResourceType { get; set; }

        /// <summary>
        /// The resource's assembly is assemblyName, or else the longest leading part of the
        /// resource name that names an assembly (Pelbevio.InTouch.XForms.AppResources for its images).
        /// </summary>
        public static ImageSource GetResource(string source, Color tintColor = default, string assemblyName = null, ImageResourceType imageResourceType = ImageResourceType.Resource)
        {
            // FromStream gets a factory lambda, so FindAssembly and GetManifestResourceStream run
            // when the image is loaded, not when this method returns.
            ImageSource image = imageResourceType == ImageResourceType.File
                ? ImageSource.FromFile(source)
                : ImageSource.FromStream(() => FindAssembly(source, assemblyName).GetManifestResourceStream(source));

            // The extension test holds for every type, so a File source whose name ends in .svg
            // also becomes an SvgImageSource.
            if (imageResourceType == ImageResourceType.Svg || source.EndsWith(".svg", StringComparison.OrdinalIgnoreCase))
            {
                // ToHex gives "#AARRGGBB", and Substring(3) drops "#" and the alpha digits, so
                // opaque red "#FFFF0000" becomes "#FF0000" and the tint's alpha is ignored. The
                // default colour means no replacement at all.
                var replacements = tintColor == default ? null : new Dictionary<string, string> { ["#000000"] = "#" + tintColor.ToHex().Substring(3) };
                return new SvgImageSource(image, 0, 0, true, replacements);
            }

            return image;
        }

        public ImageSource ProvideValue(IServiceProvider serviceProvider)
        {
            return GetResource(Source, TintColor, AssemblyName, ResourceType);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }

        /// <summary>
        /// An explicit assemblyName wins. Otherwise dotted prefixes of the resource name are tried
        /// from the longest to the shortest, never the full name, so "A.B.C.png" tries "A.B.C",
        /// then "A.B", then "A". Only IOException (which includes FileNotFoundException) moves on
        /// to the next prefix; other load errors propagate. If no prefix loads, this library's own
        /// assembly is used.
        /// </summary>
        private static Assembly FindAssembly(string source, string assemblyName)
        {
            if (!string.IsNullOrEmpty(assemblyName))
            {
                return Assembly.Load(new AssemblyName(assemblyName));
            }

            var parts = source.Split('.');
            for (var count = parts.Length - 1; count > 0; count--)
            {
                try
                {
                    return Assembly.Load(new AssemblyName(string.Join(".", parts, 0, count)));
                }
                catch (IOException)
                {
                }
            }

            return typeof(ImageResourceExtension).Assembly;
        }
    }

    /// <summary>
    /// Lets code call GetResource on a string with the same defaults as the XAML extension.
    /// </summary>
    public static class ImageResourceExtensions
    {
        public static ImageSource GetResource(this string source, Color tintColor = default, string assemblyName = null, ImageResourceExtension.ImageResourceType imageResourceType = ImageResourceExtension.ImageResourceType.Resource)
        {
            return ImageResourceExtension.GetResource(source, tintColor, assemblyName, imageResourceType);
        }
    }
}
