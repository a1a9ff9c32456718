namespace Pelbevio.Mobile.Contracts
{
    public enum ScannerStatus
    {
        Initialized,
    }
}
