/*
 * Scanner status values, where Ready and Success alias Initialized (zero).
 */
namespace Pelbevio.Mobile.Contracts
{
    public enum ScannerStatus
    {
        Initialized,
        NoScanner,
        /// <summary>
        /// Aliases share one value, so a switch can't case both.
        /// </summary>
        Ready = Initialized,
        Success = Initialized,
    }
}
