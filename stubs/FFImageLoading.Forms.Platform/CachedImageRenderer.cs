// Stand-in for FFImageLoading.Forms' Android platform part: the renderer's initialisation and the image source
// handler the app registers. Nothing is drawn on the host, so there is no native image view to load into.
namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }

        public static void InitImageViewHandler()
        {
        }
    }

    /// <summary>The handler Xamarin.Forms' registrar maps an image source type to.</summary>
    public class FFImageLoadingImageSourceHandler
    {
    }
}
