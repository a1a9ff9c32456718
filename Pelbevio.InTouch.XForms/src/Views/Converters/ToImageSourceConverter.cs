/*
 * Base for converters that turn a value of type T into an ImageSource. Subclasses choose a
 * resource name, tint and type, then call GetImageSource, which loads the embedded resource
 * through ImageResourceExtension.
 */
using Pelbevio.InTouch.XForms.Utils.Converters;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views.Converters
{
    public abstract class ToImageSourceConverter<T> : GenericCacheValueConverter<T, ImageSource>
    {
        #region Protected Constructors

        protected ToImageSourceConverter()
        {
        }

        #endregion Protected Constructors

        #region Protected Methods

        /// <summary>
        /// By default there is no tint, no explicit assembly and the type is PNG. A source that is
        /// null, empty or only whitespace returns null without loading anything, so a subclass can
        /// leave the name empty to mean no image.
        /// </summary>
        protected ImageSource GetImageSource(
            string source,
            Color tintColor = default,
            string? assemblyName = null,
            ImageResourceExtension.ImageResourceType resourceType = ImageResourceExtension.ImageResourceType.Png)
        {
            if (!string.IsNullOrWhiteSpace(source))
            {
                return ImageResourceExtension.GetResource(source, tintColor, assemblyName, resourceType);
            }

            return null;
        }

        #endregion Protected Methods
    }
}
