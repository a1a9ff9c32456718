/*
 * Defines an image source identified by a string key.
 */
namespace Pelbevio.InTouch.XForms.Utils.Interfaces
{
    public interface IKeyImageSource
    {
        string Key { get; }
    }
}
