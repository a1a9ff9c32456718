/*
 * Saves the chosen theme as a boolean preference and applies one of two style resources to the
 * current activity based on the stored value. The instance method writes the preference and then
 * calls the static one, which reads it back, so the static method alone can reapply the saved
 * choice.
 */
namespace Pelbevio.InTouch.XForms.Droid.Themes
{
	using System.Diagnostics.CodeAnalysis;

	using Android.Content;

	using Plugin.CurrentActivity;

	using Pelbevio.InTouch.XForms.Contracts.Interfaces;
	using Pelbevio.Mobile.Common;

	/// <summary>
	/// Class that updates a theme.
	/// </summary>
	internal sealed class ThemeUtils : IPlatformThemeUtils, IThemeUtils
	{
		/// <summary>
		/// Applies the stored theme to the current activity.
		/// </summary>
		[SuppressMessage("Roslynator", "RCS1168:Parameter name should match base declaration.", Justification = "Not Needed")]
		public static void ApplyTheme()
		{
			var ctx = CrossCurrentActivity.Current?.Activity;
			var flag = AppPreferences.Get("19FDB406-3E1F077D-78D6-420D-8210-F36895E65086", false);
			// True, saved for Theme.Dark, picks the first id. False, including a preference never
			// saved, picks the second.
			var id = flag ? 2131689713 : 2131689714;
			// With no current activity, nothing is applied.
			ctx?.Theme?.ApplyStyle(id, true);
		}

		/// <inheritdoc />
		public void ApplyTheme(Theme theme)
		{
			AppPreferences.Save("19FDB406-3E1F077D-78D6-420D-8210-F36895E65086", theme == Theme.Dark);
			ApplyTheme();
		}
	}
}
