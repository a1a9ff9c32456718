using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    /// <summary>
    /// A view cell with the colour the platform renderer shows while the cell is pressed.
    /// </summary>
    public class ExtendedViewCell : ViewCell
    {
        public static readonly BindableProperty HighlightColorProperty = BindableProperty.Create(nameof(HighlightColor), typeof(Color), typeof(ExtendedViewCell), Color.Default);

        public Color HighlightColor { get => (Color)GetValue(HighlightColorProperty); set => SetValue(HighlightColorProperty, value); }
    }
}
