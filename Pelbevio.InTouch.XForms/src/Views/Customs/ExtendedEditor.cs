using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    /// <summary>
    /// An editor that grows with its text up to <see cref="MaxLines"/> lines (the platform renderer
    /// applies the limit).
    /// </summary>
    public class ExtendedEditor : Editor
    {
        public static readonly BindableProperty MaxLinesProperty = BindableProperty.Create(nameof(MaxLines), typeof(int), typeof(ExtendedEditor), int.MaxValue);

        public int MaxLines { get => (int)GetValue(MaxLinesProperty); set => SetValue(MaxLinesProperty, value); }
    }
}
