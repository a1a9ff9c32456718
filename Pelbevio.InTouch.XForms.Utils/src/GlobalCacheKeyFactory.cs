/*
 * Builds string cache keys for Xamarin.Forms image sources by checking the concrete source type
 * and joining key parts with "%%". A source that exposes its own key returns that key as it is.
 * URI, file, stream and embedded resource sources append an identifying part to any key passed in.
 * SVG sources build a prefix from their vector size, unit flag and string replacements, then
 * recurse into their inner source with it. File keys include the last write time, so rewriting a
 * file yields a new key, and the instance method serves ICacheKeyFactory while ignoring the
 * binding context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils
{
    public sealed class GlobalCacheKeyFactory : ICacheKeyFactory
    {
        /// <summary>
        /// Retrieves the global cache key for the image source.
        /// </summary>
        /// <param name="imageSource">Image source</param>
        /// <param name="currentKey">Currently calculated key, can be null</param>
        /// <returns>String uniquely identifying the image source with the current key.</returns>
        public static string GetKey(ImageSource imageSource, string currentKey = null)
        {
            if (imageSource == null)
            {
                return currentKey;
            }

            // An IKeyImageSource key replaces currentKey entirely rather than being combined with
            // it.
            if (imageSource is IKeyImageSource keySource)
            {
                return keySource.Key;
            }

            if (imageSource is UriImageSource uriImage)
            {
                return CombineKeys(currentKey, uriImage.Uri.ToString());
            }

            if (imageSource is FileImageSource fileImage)
            {
                var fi = new FileInfo(fileImage.File);
                return CombineKeys(currentKey, GetKey(fi));
            }

            if (imageSource is StreamImageSource stream)
            {
                // The part is the hash code of the Stream property value, so it identifies that
                // object rather than the image bytes.
                return CombineKeys(currentKey, stream.Stream.GetHashCode().ToString());
            }

            if (imageSource is EmbeddedResourceImageSource embeddedResource)
            {
                return CombineKeys(currentKey, embeddedResource.Uri.ToString());
            }

            if (imageSource is SvgImageSource svgImage)
            {
                var svgReplaceString = string.Empty;

                foreach (var kvp in svgImage.ReplaceStringMap ?? Enumerable.Empty<KeyValuePair<string, string>>())
                {
                    svgReplaceString += CombineKeys(kvp.Key, kvp.Value);
                }

                // Example: width 100, height 50, UseDipUnits true and one pair ("a","b") with an
                // inner URI source give "100%%50%%True%%a%%b%%" followed by the URI; a null inner
                // source returns just the prefix.
                return GetKey(svgImage.ImageSource,
                    $"{svgImage.VectorWidth}%%{svgImage.VectorHeight}%%{svgImage.UseDipUnits}%%{svgReplaceString}");
            }

            // Unrecognised source types return currentKey unchanged, which may be null.
            return currentKey;
        }

        /// <summary>
        /// Retrieves the cache key for the file.
        /// </summary>
        /// <param name="fileInfo">File</param>
        public static string GetKey(FileInfo fileInfo)
        {
            if (fileInfo.Exists)
            {
                return CombineKeys(fileInfo.FullName, fileInfo.LastWriteTime.Ticks.ToString());
            }

            // A missing file is keyed by its full path alone.
            return fileInfo.FullName;
        }

        public string GetKey(ImageSource imageSource, object bindingContext)
        {
            // We currently do not transform the key based on the binding context.
            return GetKey(imageSource);
        }

        /// <summary>
        /// Null or empty parts are dropped so no stray "%%" appears; if both are empty, key1 is
        /// returned as is, possibly null.
        /// </summary>
        private static string CombineKeys(string key1, string key2)
        {
            if (string.IsNullOrEmpty(key2))
            {
                return key1;
            }

            if (string.IsNullOrEmpty(key1))
            {
                return key2;
            }

            return key1 + "%%" + key2;
        }
    }
}
