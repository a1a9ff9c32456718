namespace Pelbevio.InTouch.XForms.Droid.Extensions
{
	using System.Diagnostics.CodeAnalysis;

	using Android.Views.InputMethods;
	using Pelbevio.InTouch.XForms.Contracts.Enums;

	/// <summary>
	/// Ime.
	/// </summary>
	public static class ReturnKeyTypeExtensions
	{
		/// <summary>
		/// Extension method convert for comfortable native actions.
		/// </summary>
		/// <param name="returnKeyType">Accept <see cref="ReturnKeyType"/>.</param>
		/// <returns>Returned native enum.</returns>
		[SuppressMessage("Roslynator", "RCS1135:Declare enum member with zero value (when enum has FlagsAttribute).", Justification = "Native methods")]
		public static ImeAction ToNative(this ReturnKeyType returnKeyType)
		{
			// Unknown values fall back to Unspecified instead of throwing.
			return returnKeyType switch
			{
				ReturnKeyType.Default => ImeAction.Unspecified,
				ReturnKeyType.Done => ImeAction.Done,
				ReturnKeyType.Go => ImeAction.Go,
				ReturnKeyType.Next => ImeAction.Next,
				ReturnKeyType.Search => ImeAction.Search,
				ReturnKeyType.Send => ImeAction.Send,
				_ => ImeAction.Unspecified,
			};
		}
	}
}
