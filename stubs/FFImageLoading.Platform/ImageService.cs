// Stand-in for FFImageLoading's ImageService on Android. The CachedImage stand-in keeps no memory cache, so
// there is nothing to drop when the app asks.
namespace FFImageLoading
{
    public sealed class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public void InvalidateMemoryCache()
        {
        }
    }
}
