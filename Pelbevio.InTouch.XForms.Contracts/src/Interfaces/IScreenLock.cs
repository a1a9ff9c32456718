/*
 * Keeps the screen on, or lets the device sleep again.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IScreenLock
    {
        void KeepScreenOn();
        void AllowToFallAsleep();
    }
}
