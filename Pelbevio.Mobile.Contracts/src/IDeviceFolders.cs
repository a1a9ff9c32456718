/*
 * Read-only paths for the cache, private data, logs and thumbnails, plus the platform name.
 */
namespace Pelbevio.Mobile.Contracts
{
    public interface IDeviceFolders
    {
        string CachedApplicationDir { get; }

        string PrivateApplicationDir { get; }

        string LogDir { get; }

        string ThumbsDir { get; }

        string PlatformName { get; }
    }
}
