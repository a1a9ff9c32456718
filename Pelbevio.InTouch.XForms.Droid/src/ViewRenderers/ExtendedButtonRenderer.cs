namespace Pelbevio.InTouch.XForms.Droid.ViewRenderers
{
	using System.ComponentModel;

	using Android.Content;
	using Android.Views;

	using Pelbevio.InTouch.XForms.Views.Customs;

	using Xamarin.Forms.Platform.Android.FastRenderers;

	using XamButton = Xamarin.Forms.Button;

	/// <summary>
	/// Custom extended button.
	/// </summary>
	internal sealed class ExtendedButtonRenderer : ButtonRenderer
	{
		/// <summary>
		/// Making sure to dispose this class only once.
		/// </summary>
		private bool isDisposed;

		/// <summary>
		/// Initializes a new instance of the <see cref="ExtendedButtonRenderer"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public ExtendedButtonRenderer(Context context)
			: base(context)
		{
		}

		/// <inheritdoc />
		protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<XamButton> e)
		{
			base.OnElementChanged(e);

			if (e.OldElement is not null)
			{
				this.UnSubscribeLongPress(this.Control);
			}

			if (e.NewElement is not null)
			{
				// Flat buttons take the theme's selectable item background, giving a ripple with
				// no filled shape.
				if (e.NewElement is ExtendedButton { IsFlatButton: true })
				{
#pragma warning disable CS0618 // Type or member is obsolete;

					var outValue = new Android.Util.TypedValue();
					global::Android.App.Application.Context.Theme?.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, outValue, true);
					this.Control?.SetBackgroundResource(outValue.ResourceId);
#pragma warning restore CS0618 // Type or member is obsolete
				}

				// Subscribing for every new element pairs with the unsubscribe for the old one.
				this.SubscribeLongPress(this.Control);
			}
		}

		/// <inheritdoc />
		protected override void OnElementPropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			// The property is matched by name, so a renamed IsFlatButton would stop this update.
			if (e.PropertyName == "IsFlatButton")
			{
				if (this.Element is ExtendedButton { IsFlatButton: true })
				{
#pragma warning disable CS0618 // Type or member is obsolete;

					var outValue = new Android.Util.TypedValue();
					global::Android.App.Application.Context.Theme?.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, outValue, true);
					this.Control?.SetBackgroundResource(outValue.ResourceId);
#pragma warning restore CS0618 // Type or member is obsolete
				}
			}
		}

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			if (this.isDisposed)
			{
				return;
			}

			if (disposing)
			{
				// Exceptions from the unsubscribe are swallowed, so disposing never throws from
				// this step.
				UnSubscribeLongPress(this.Control);
			}

			this.isDisposed = true;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Unsubscribe from the long click event.
		/// </summary>
		/// <param name="button">The button which you unsubscribe from LongClick event.</param>
		private void UnSubscribeLongPress(View button)
		{
			if (button is not null)
			{
				try
				{
					button.LongClick -= this.ButtonLongClick;
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Subscribe to the  long click event.
		/// </summary>
		/// <param name="button">The button which you want to subscribe LongClick event.</param>
		private void SubscribeLongPress(View button)
		{
			if (button is not null)
			{
				button.LongClick += this.ButtonLongClick;
			}
		}

		/// <summary>
		/// Propagate long click event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="eventArgs">Event args.</param>
		private void ButtonLongClick(object? sender, View.LongClickEventArgs eventArgs)
		{
			var extendedButton = this.Element as ExtendedButton;

			if (extendedButton is not null)
			{
				// The long press runs the command without a CanExecute check.
				extendedButton.LongPressCommand?.Execute(extendedButton.LongPressCommandParameter);
			}
		}
	}
}
