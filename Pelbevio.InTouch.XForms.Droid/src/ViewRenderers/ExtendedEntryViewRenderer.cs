namespace Pelbevio.InTouch.XForms.Droid.ViewRenderers
{
	using System.ComponentModel;

	using Android.Content;
	using Android.Runtime;
	using Android.Views.InputMethods;
	using Android.Widget;

	using Pelbevio.InTouch.XForms.Droid.Extensions;

	using Xamarin.Forms;
	using Xamarin.Forms.Platform.Android;

	using XForms.Views.Customs;

	using XamarinEntry = Xamarin.Forms.Entry;

	/// <summary>
	/// Create a custom extended entry renderer.
	/// </summary>
	internal sealed class ExtendedEntryViewRenderer : EntryRenderer
	{
		/// <summary>
		/// Making sure to dispose this class only once.
		/// </summary>
		private bool isDisposed;

		/// <summary>
		/// Initializes a new instance of the <see cref="ExtendedEntryViewRenderer"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public ExtendedEntryViewRenderer(Context context)
			: base(context)
		{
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
				this.UnSubscribeEvents(this.Control);
			}

			this.isDisposed = true;

			base.Dispose(disposing);
		}

		/// <inheritdoc />
		protected override void OnElementChanged(ElementChangedEventArgs<XamarinEntry> e)
		{
			base.OnElementChanged(e);

			// The handler is removed first so swapping elements does not add a second EditorAction
			// handler.
			if (e.OldElement is not null)
			{
				this.UnSubscribeEvents(this.Control);
			}

			if (this.Control is not null)
			{
				// Plain entries keep the default IME options and get no handler.
				if (e.NewElement is ExtendedEntry extendedEntry)
				{
					((TextView)this.Control).ImeOptions = GetNativeReturnKeyType(extendedEntry);
					this.SubscribeEvents(this.Control);
				}
			}
		}

		/// <inheritdoc />
		protected override void OnElementPropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			if (e.PropertyName == nameof(ExtendedEntry.ReturnKeyType))
			{
				((TextView)this.Control).ImeOptions = GetNativeReturnKeyType(sender as ExtendedEntry);
			}
		}

		private static ImeAction GetNativeReturnKeyType(ExtendedEntry? extendedEntry)
		{
			if (extendedEntry is null)
			{
				return ImeAction.Unspecified;
			}

			var result = extendedEntry.ReturnKeyType.ToNative();

			// Without a full-screen keyboard, the extract UI flag keeps the field visible in
			// landscape.
			if (!extendedEntry.UseFullScreenKeyboard)
			{
				result |= ImeAction.ImeFlagNoExtractUi;
			}

			return result;
		}

		/// <summary>
		/// Unsubscribe an entry.
		/// </summary>
		/// <param name="entry">Unsubscribe from this entry..</param>
		private void UnSubscribeEvents(FormsEditText entry)
		{
			if (entry is not null)
			{
				entry.EditorAction -= this.OnEditorAction;
			}
		}

		/// <summary>
		/// Subscribe an entry.
		/// </summary>
		/// <param name="entry">Subscribe to this entry.</param>
		private void SubscribeEvents(FormsEditText entry)
		{
			if (entry is not null)
			{
				entry.EditorAction += this.OnEditorAction;
			}
		}

		/// <summary>
		/// On editor action.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="editorActionEventArgs">The editor action eventargs.</param>
		private void OnEditorAction(object? sender, TextView.EditorActionEventArgs editorActionEventArgs)
		{
			var editor = this.Element;

			// The mask strips IME flags so only the action itself is compared.
			switch (editorActionEventArgs.ActionId & ImeAction.ImeMaskAction)
			{
				case ImeAction.None:
				case ImeAction.Go:
				case ImeAction.Search:
				case ImeAction.Send:
				case ImeAction.Done:
					{
						// Finishing actions drop focus; Next and Previous keep it so focus can
						// move on.
						editor.Unfocus();
						break;
					}

				case ImeAction.Unspecified:
				case ImeAction.Next:
				case ImeAction.Previous:
				case ImeAction.ImeMaskAction:
					{
						break;
					}
			}

			var xentry = this.Element as ExtendedEntry;
			// The command runs only when CanExecute allows it with the same parameter.
			if (xentry?.ReturnKeyCommand?.CanExecute(xentry.ReturnKeyCommandParameter) ?? false)
			{
				xentry.ReturnKeyCommand?.Execute(xentry.ReturnKeyCommandParameter);
			}

			// Completed is raised for every action, including Next.
			xentry?.InvokeCompleted();
		}
	}
}
