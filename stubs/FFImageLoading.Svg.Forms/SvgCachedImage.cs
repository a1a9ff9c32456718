// Stand-in for FFImageLoading.Svg.Forms (not served here): an SVG image is a CachedImage, and an SVG
// source wraps the source of the SVG text with its size and text replacements; nothing is rasterised.
using System.Collections.Generic;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }

    public class SvgImageSource : ImageSource
    {
        public SvgImageSource(ImageSource imageSource, int vectorWidth, int vectorHeight, bool useDipUnits, Dictionary<string, string> replaceStringMap = null)
        {
            ImageSource = imageSource;
            VectorWidth = vectorWidth;
            VectorHeight = vectorHeight;
            UseDipUnits = useDipUnits;
            ReplaceStringMap = replaceStringMap;
        }

        public ImageSource ImageSource { get; }

        public int VectorWidth { get; set; }

        public int VectorHeight { get; set; }

        public bool UseDipUnits { get; set; }

        public Dictionary<string, string> ReplaceStringMap { get; set; }
    }
}
