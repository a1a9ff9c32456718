/*
 * Replaces the Android slider's thumb with an oval tinted with the Forms accent color each time a
 * Slider element is attached. The tint uses whichever color-filter API the running Android version
 * provides.
 */
namespace Pelbevio.InTouch.XForms.Droid.ViewRenderers
{
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.Versioning;

	using Android.Content;
	using Android.Graphics;
	using Android.Graphics.Drawables;
	using Android.Graphics.Drawables.Shapes;
	using Android.OS;
	using Android.Widget;

	using Xamarin.Forms;
	using Xamarin.Forms.Platform.Android;

	/// <summary>
	/// The custom slider renderer.
	/// </summary>
	[SuppressMessage("Roslynator", "RCS1175:Unused 'this' parameter.", Justification = "IDE")]
	internal sealed class CustomSliderRenderer : SliderRenderer
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomSliderRenderer"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public CustomSliderRenderer(Context context)
			: base(context)
		{
		}

		/// <inheritdoc />
		protected override void OnElementChanged(ElementChangedEventArgs<Slider> e)
		{
			base.OnElementChanged(e);

			// Runs only when an element is attached; on detach the thumb is left unchanged.
			if (e.NewElement is not null)
			{
				var drawable = new ShapeDrawable(new OvalShape());
				// Intrinsic sizes are raw pixels, so the 35 by 35 thumb appears smaller on denser
				// screens.
				drawable.SetIntrinsicWidth(35);
				drawable.SetIntrinsicHeight(35);
#pragma warning disable CA1416
				if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
				{
					drawable.SetColorFilter(new BlendModeColorFilter(Xamarin.Forms.Color.Accent.ToAndroid(), BlendMode.SrcAtop));
				}
				else
				{
					drawable.SetColorFilter(Xamarin.Forms.Color.Accent.ToAndroid(), PorterDuff.Mode.SrcOver);
				}
#pragma warning restore CA1416

				// If there is no native control, no thumb is set.
				this.Control?.SetThumb(drawable);
			}
		}
	}
}
