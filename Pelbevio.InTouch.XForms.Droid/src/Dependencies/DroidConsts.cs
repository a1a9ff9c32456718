/*
 * Shared Android constants: identifier strings for four local-notification channels (tours,
 * messages, alerts, InTouch) and the notification id named for boot completion.
 */
namespace Pelbevio.InTouch.XForms.Droid.Dependencies
{
  public static class DroidConsts
  {
    public const string ChannelIdentifierTours = "Pelbevio.InTouch.XForms.Droid.LocalNotification.Channel.Tours";

    public const string ChannelIdentifierMessages = "Pelbevio.InTouch.XForms.Droid.LocalNotification.Channel.Messages";

    public const string ChannelIdentifierAlerts = "Pelbevio.InTouch.XForms.Droid.LocalNotification.Channel.Alerts";

    public const string ChannelIdentifierInTouch = "Pelbevio.InTouch.XForms.Droid.LocalNotification.Channel.InTouch";

    public const int BootCompletedNotificationId = 42;
  }
}
