/*
 * Makes the Android editor show a Done keyboard action, keep its native line limit equal to
 * ExtendedEditor.MaxLines, and grow its height with the text up to that limit. On each Text
 * change, the Forms element's measure is invalidated through a non-public method found by
 * reflection. The native control is then re-measured to set the element's HeightRequest.
 * previousLineCount starts at 1 and holds the clamped line count from the last resize, so
 * re-measuring happens only when that count changes.
 */
namespace Pelbevio.InTouch.XForms.Droid.ViewRenderers
{
	using System;
	using System.ComponentModel;
	using System.Reflection;

	using Android.Content;
	using Android.Views;
	using Android.Views.InputMethods;

	using Pelbevio.InTouch.XForms.Views.Customs;

	using XamarinEditor = Xamarin.Forms.Editor;

	/// <summary>
	/// Custom editor view renderer.
	/// </summary>
	internal sealed class ExtendedEditorViewRenderer : Xamarin.Forms.Platform.Android.EditorRenderer
	{
		/// <summary>
		/// A MethodInfo for getting the method InvalidateMeasure.
		/// </summary>
		private static readonly MethodInfo invalidateMeasureMethod = typeof(Xamarin.Forms.VisualElement).GetTypeInfo().GetMethod("InvalidateMeasure", BindingFlags.NonPublic | BindingFlags.Instance);

		/// <summary>
		/// A value indicating the previous line count.
		/// </summary>
		private uint previousLineCount = 1;

		/// <summary>
		/// Initializes a new instance of the <see cref="ExtendedEditorViewRenderer"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public ExtendedEditorViewRenderer(Context context)
			: base(context)
		{
		}

		/// <inheritdoc />
		protected override Xamarin.Forms.Platform.Android.FormsEditText CreateNativeControl()
		{
			var control = base.CreateNativeControl();
			// Set on creation, so it applies to every editor using this renderer, whether or not
			// it is an ExtendedEditor.
			control.ImeOptions = ImeAction.Done;

			return control;
		}

		/// <inheritdoc />
		protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Editor> eventArgs)
		{
			base.OnElementChanged(eventArgs);

			// Does nothing unless both a native control and an ExtendedEditor element are present.
			this.UpdateMaxLines();
		}

		/// <inheritdoc />
		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
		{
			base.OnElementPropertyChanged(sender, eventArgs);

			switch (eventArgs.PropertyName)
			{
				case nameof(ExtendedEditor.MaxLines):
					this.UpdateMaxLines();
					break;
				case nameof(XamarinEditor.Text):
					// If the reflection lookup found no method, the null-conditional skips the
					// call.
					invalidateMeasureMethod?.Invoke(sender, null);
					// A sender that is not an Editor arrives as null, and AdjustHeight returns at
					// once.
					this.AdjustHeight(sender as XamarinEditor);
					break;
				default:
					break;
			}
		}

		private void AdjustHeight(Xamarin.Forms.VisualElement editor)
		{
			var control = this.Control;
			// A width of zero or less means the control has not been laid out, so there is nothing
			// to measure against.
			if (control is null || control.Width <= 0 || editor is null)
			{
				return;
			}

			var maxLines = control.MaxLines;
			// With a limit of one line or less, the height is left to the normal layout.
			if (maxLines <= 1)
			{
				return;
			}

			// Clamps the count to between 1 and maxLines. With maxLines 5, a LineCount of 0
			// becomes 1 and a LineCount of 8 becomes 5.
			var lineCount = Math.Min(maxLines, Math.Max(control.LineCount, 1));
			if (lineCount != this.previousLineCount)
			{
				control.SetMaxWidth(control.Width);
				// Measuring at exactly the current width with unspecified height yields the height
				// the text needs, bounded by MaxLines.
				var width = View.MeasureSpec.MakeMeasureSpec(control.Width, MeasureSpecMode.Exactly);
				var height = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				control.Measure(width, height);
				lineCount = control.LineCount;
				lineCount = lineCount > maxLines ? maxLines : lineCount;
				// MeasuredHeight is in pixels and HeightRequest is in device-independent units, so
				// it is divided by density. For example, 180 px at density 3 gives 60. A missing
				// density counts as 1.
				editor.HeightRequest = control.MeasuredHeight / (control.Context?.Resources?.DisplayMetrics?.Density ?? 1f);
				// A count of 0 is stored as 1, keeping previousLineCount consistent with the clamp
				// above.
				this.previousLineCount = (uint)(lineCount != 0 ? lineCount : 1);
				this.PostInvalidate();
			}
		}

		private void UpdateMaxLines()
		{
			if (this.Control is not { } control || this.Element is not ExtendedEditor xeditor)
			{
				return;
			}

			// Writes only on a difference, avoiding a redundant invalidate.
			if (control.MaxLines != xeditor.MaxLines)
			{
				control.SetMaxLines(xeditor.MaxLines);
				control.Invalidate();
			}
		}
	}
}
