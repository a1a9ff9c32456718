namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    /// <summary>The message list state that MessagesPage.xaml compares with x:Static to stop auto-scrolling.</summary>
    public enum MessageStatus
    {
        Acknowledged,
    }
}
