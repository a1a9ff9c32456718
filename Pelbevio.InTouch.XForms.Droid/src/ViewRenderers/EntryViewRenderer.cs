/*
 * Supplies a digit key listener for numeric entries on Android 8.0 and later that follows the
 * device's primary locale. On older versions, or if building that listener throws, the base Forms
 * listener is used.
 */
namespace Pelbevio.InTouch.XForms.Droid.ViewRenderers
{
	using Android.Content;
	using Android.OS;
	using Android.Runtime;
	using Android.Text;
	using Android.Text.Method;

	using Plugin.CurrentActivity;

	using Xamarin.Forms.Platform.Android;

	/// <summary>
	/// Custom entry view renderer.
	/// </summary>
	internal sealed class EntryViewRenderer : EntryRenderer
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EntryViewRenderer"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public EntryViewRenderer(Context context)
			: base(context)
		{
		}

		/// <inheritdoc />
		protected override NumberKeyListener GetDigitsKeyListener(InputTypes inputTypes)
		{
			// The locale-taking GetInstance overload used below exists only from API 26.
			if ((int)Build.VERSION.SdkInt >= 26)
			{
				try
				{
					Java.Util.Locale locale;
					try
					{
						// Takes the first configured locale. A null anywhere in the chain, or any
						// exception (below), falls back to the default locale.
						locale = CrossCurrentActivity.Current?.AppContext?.Resources?.Configuration?.Locales.Get(0) ?? Java.Util.Locale.Default;
					}
					catch
					{
						locale = Java.Util.Locale.Default;
					}

					// The signed and decimal flags decide whether a minus sign and a decimal
					// separator are accepted. For example, NumberFlagDecimal alone gives signed
					// false and decimal true.
					return DigitsKeyListener.GetInstance(locale, inputTypes.HasFlag(InputTypes.NumberFlagSigned), inputTypes.HasFlag(InputTypes.NumberFlagDecimal));
				}
				catch
				{
				}
			}

			// Reached below API 26 or after any exception in the block above.
			return base.GetDigitsKeyListener(inputTypes);
		}
	}
}
