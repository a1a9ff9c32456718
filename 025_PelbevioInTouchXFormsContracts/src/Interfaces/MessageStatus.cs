namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public enum MessageStatus
    {
        Acknowledged,
    }
}
