namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	/// <summary>
	/// Extension methods for the <see cref="IPushNotificationSettings"/> interface.
	/// </summary>
	public static class PushNotificationSettingsEx
	{
		/// <summary>
		/// A token equal to this marker counts as invalid even though it is not blank.
		/// </summary>
		public const string InvalidToken = "ERROR";

		/// <summary>
		/// Checks if the token is valid.
		/// </summary>
		public static bool IsTokenValid(this IPushNotificationSettings settings)
		{
			// A null settings object, a null or whitespace token and the marker all yield false.
			return !string.IsNullOrWhiteSpace(settings?.Token) && settings.Token != InvalidToken;
		}
	}
}
