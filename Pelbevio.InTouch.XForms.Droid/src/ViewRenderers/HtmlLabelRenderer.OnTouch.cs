namespace Pelbevio.InTouch.XForms.Droid.ViewRenderers
{
	using Android.Text;
	using Android.Views;

	/// <summary>
	/// Touch handling of the html label.
	/// </summary>
	public sealed partial class HtmlLabelRenderer
	{
		/// <summary>
		/// A touch on the label goes to the link movement method, which opens a tapped link and then consumes the touch.
		/// </summary>
		private void OnTouch(object? sender, View.TouchEventArgs e)
		{
			e.Handled = this.Control is { } control && this.link.OnTouchEvent(control, control.TextFormatted as ISpannable, e.Event);
		}
	}
}
