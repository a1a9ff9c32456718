/*
 * Receives a code string through ScanCode and returns nothing to the caller.
 */
namespace Pelbevio.Mobile.Contracts
{
    public interface ICameraScanner
    {
        void ScanCode(string scanCode);
    }
}
