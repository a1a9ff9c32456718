/*
 * A shadowless Frame at the start of its row, whose content is a Label bound to the badge's own
 * Text, TextColor and FontSize, so setting these on the badge restyles the label.
 */
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    /// <summary>
    /// A short text on a rounded coloured background (Frame's BackgroundColor, CornerRadius and
    /// Padding).
    /// </summary>
    public class Badge : Frame
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Badge));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Badge), Color.Default);
        /// <summary>
        /// The -1 default is passed to the label until a size is set.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Badge), -1d);

        public Badge()
        {
            HasShadow = false;
            HorizontalOptions = LayoutOptions.Start;
            var label = new Label();
            // The source is the badge itself, so the label follows the badge's properties whatever
            // its binding context is.
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            label.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            Content = label;
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }

        /// <summary>
        /// Lets XAML give a named size such as "Small" as well as a number.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    }
}
