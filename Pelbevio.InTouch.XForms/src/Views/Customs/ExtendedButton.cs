using System.Windows.Input;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    /// <summary>
    /// A button that can be drawn flat and runs a second command on a long press (the platform
    /// renderer detects the press).
    /// </summary>
    public class ExtendedButton : Button
    {
        public static readonly BindableProperty IsFlatButtonProperty = BindableProperty.Create(nameof(IsFlatButton), typeof(bool), typeof(ExtendedButton), false);
        public static readonly BindableProperty LongPressCommandProperty = BindableProperty.Create(nameof(LongPressCommand), typeof(ICommand), typeof(ExtendedButton));
        public static readonly BindableProperty LongPressCommandParameterProperty = BindableProperty.Create(nameof(LongPressCommandParameter), typeof(object), typeof(ExtendedButton));

        public bool IsFlatButton { get => (bool)GetValue(IsFlatButtonProperty); set => SetValue(IsFlatButtonProperty, value); }

        public ICommand LongPressCommand { get => (ICommand)GetValue(LongPressCommandProperty); set => SetValue(LongPressCommandProperty, value); }

        public object LongPressCommandParameter { get => GetValue(LongPressCommandParameterProperty); set => SetValue(LongPressCommandParameterProperty, value); }
    }
}
