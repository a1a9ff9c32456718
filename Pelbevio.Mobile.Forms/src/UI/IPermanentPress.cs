/*
 * Exposes one read-write flag saying whether something is permanently pressed.
 */
namespace Pelbevio.Mobile.Forms.UI
{
    public interface IPermanentPress
    {
        bool PermanentPressed { get; set; }
    }
}
