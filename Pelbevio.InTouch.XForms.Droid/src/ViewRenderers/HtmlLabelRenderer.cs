namespace Pelbevio.InTouch.XForms.Droid.ViewRenderers
{
	using System.Linq;

	using Android.Content;
	using Android.Text.Method;
	using Android.Text.Style;
	using Android.Views;
	using Android.Widget;

	using Autofac;

	using Pelbevio.Mobile.Common;

	using Xamarin.Forms.Platform.Android.FastRenderers;

	using XamarinLabel = Xamarin.Forms.Label;

	/// <summary>
	/// Custom html label renderer.
	/// </summary>
	public sealed partial class HtmlLabelRenderer : LabelRenderer
	{
		/// <summary>
		/// The custom method.
		/// </summary>
		private readonly CustomLinkMovementMethod link = new ();

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlLabelRenderer"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public HtmlLabelRenderer(Context context)
			: base(context)
		{
		}

		/// <summary>
		/// Gets or sets a value indicating whether is disposed.
		/// </summary>
		private bool IsDisposed { get; set; }

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			// Dispose may run more than once; the flag makes later calls return early.
			if (this.IsDisposed)
			{
				return;
			}

			if (disposing)
			{
				// The Touch handler is removed so the native view no longer calls back into this
				// renderer.
				this.UnSubscribeTouch(this.Control);
			}

			this.IsDisposed = true;

			base.Dispose(disposing);
		}

		/// <inheritdoc />
		protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<XamarinLabel> e)
		{
			base.OnElementChanged(e);

			// A disposed renderer must not subscribe again.
			if (this.IsDisposed)
			{
				return;
			}

			// Unsubscribing before subscribing keeps one handler when the element is swapped.
			if (e.OldElement is not null)
			{
				this.UnSubscribeTouch(this.Control);
			}

			if (e.NewElement is not null)
			{
				this.SubscribeTouch(this.Control);
			}
		}

		/// <summary>
		/// Subcription metod.
		/// </summary>
		/// <param name="view">The view from the renderer [TextView].</param>
		private void SubscribeTouch(TextView? view)
		{
			if (view is not null)
			{
				view.Touch += this.OnTouch;
			}
		}

		/// <summary>
		/// Unsubscription metod.
		/// </summary>
		/// <param name="view">The view from the renderer [TextView].</param>
		private void UnSubscribeTouch(TextView view)
		{
			if (view is not null)
			{
				view.Touch -= this.OnTouch;
			}
		}

		/// <summary>
		/// Custom link movement method.
		/// Class overridden from <see cref="LinkMovementMethod"/>.
		/// </summary>
		private class CustomLinkMovementMethod : LinkMovementMethod
		{
			/// <inheritdoc />
			public override bool OnTouchEvent(TextView widget, Android.Text.ISpannable buffer, MotionEvent e)
			{
				// Only the first Down event is acted on; other actions fall through and return
				// false.
				if (widget is not null && buffer is not null && e is not null && e.Action == MotionEventActions.Down)
				{
					var x = e.GetX();
					var y = e.GetY();
					// The character offset under the finger selects which URLSpan was tapped.
					var offset = widget.GetOffsetForPosition(x, y);
					var links = (buffer as Android.Text.ISpanned)?
						.GetSpans(offset, offset, Java.Lang.Class.FromType(typeof(URLSpan)))?
						.Cast<URLSpan>()
						.ToList();

					// When spans overlap, only the first URL is opened.
					if (links is not null && links.Any())
					{
						// Navigation goes through the INavigationService of the shared scope; with
						// no scope the tap is still consumed.
						var scope = SoloDependencyProvider.Scope;
						if (scope is not null)
						{
							var navigator = scope.Resolve<Contracts.Interfaces.INavigationService>();
							navigator?.OpenAsync(links[0].URL);
						}

						// Returning true consumes the touch so the label does not handle it again.
						return true;
					}
				}

				return false;
			}
		}
	}
}
