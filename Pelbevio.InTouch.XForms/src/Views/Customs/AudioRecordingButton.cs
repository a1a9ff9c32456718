using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Pelbevio.InTouch.XForms.Views.Customs {
    /// <summary>
    /// Button which is used mainly to record audios.
    /// </summary>
    [Preserve(AllMembers = true)]
    internal sealed class AudioRecordingButton : CustomButton {

        /// <summary>
        /// Each wrapper reads and writes through its BindableProperty, so a value set in XAML, by
        /// binding or in code lands in the same store; a cast to ICustomCommand means a bound value
        /// of another type throws here rather than at registration.
        /// </summary>
        public ICustomCommand LongPressStartCommand { get => (ICustomCommand)GetValue(LongPressStartCommandProperty); set => SetValue(LongPressStartCommandProperty, value); }
        /// <summary>
        /// Parameters default to null and are stored separately from their commands, so changing a
        /// parameter does not require rebinding the command and a null parameter is a valid value.
        /// </summary>
        public object LongPressStartCommandParameter { get => GetValue(LongPressStartCommandParameterProperty); set => SetValue(LongPressStartCommandParameterProperty, value); }
        /// <summary>
        /// Declared as ICustomCommand rather than ICommand, so only objects implementing that
        /// interface can be bound to the four command properties.
        /// </summary>
        public ICustomCommand LongPressEndCommand { get => (ICustomCommand)GetValue(LongPressEndCommandProperty); set => SetValue(LongPressEndCommandProperty, value); }
        public object LongPressEndCommandParameter { get => GetValue(LongPressEndCommandParameterProperty); set => SetValue(LongPressEndCommandParameterProperty, value); }
        /// <summary>
        /// The left and up commands are independent properties; a page may bind one, both or
        /// neither, and an unbound one stays null.
        /// </summary>
        public ICustomCommand LongPressMovedLeftCommand { get => (ICustomCommand)GetValue(LongPressMovedLeftCommandProperty); set => SetValue(LongPressMovedLeftCommandProperty, value); }
        public object LongPressMovedLeftCommandParameter { get => GetValue(LongPressMovedLeftCommandParameterProperty); set => SetValue(LongPressMovedLeftCommandParameterProperty, value); }
        /// <summary>
        /// All eight properties are registered OneWay, so the button never pushes a command or
        /// parameter back into the bound view model.
        /// </summary>
        public ICustomCommand LongPressMovedUpCommand { get => (ICustomCommand)GetValue(LongPressMovedUpCommandProperty); set => SetValue(LongPressMovedUpCommandProperty, value); }
        public object LongPressMovedUpCommandParameter { get => GetValue(LongPressMovedUpCommandParameterProperty); set => SetValue(LongPressMovedUpCommandParameterProperty, value); }

        #region BindableProperties

        /// <summary>
        /// Command that is executed when the button is long pressed.
        /// Starts when the selected amount of time passed.
        /// </summary>
        public static readonly BindableProperty LongPressStartCommandProperty = BindableProperty.Create(nameof(LongPressStartCommand), typeof(ICustomCommand), typeof(AudioRecordingButton), null, BindingMode.OneWay);

        /// <summary>
        /// Command parameter of the <see cref="LongPressStartCommand"/>.
        /// </summary>
        public static readonly BindableProperty LongPressStartCommandParameterProperty = BindableProperty.Create(nameof(LongPressStartCommandParameter), typeof(object), typeof(AudioRecordingButton), null, BindingMode.OneWay);

        /// <summary>
        /// Command that is executed when the long press of the button is ended.
        /// Start when user lifts the finger after the long press has started.
        /// </summary>
        public static readonly BindableProperty LongPressEndCommandProperty = BindableProperty.Create(nameof(LongPressEndCommand), typeof(ICustomCommand), typeof(AudioRecordingButton), null, BindingMode.OneWay);

        /// <summary>
        /// Command parameter of the <see cref="LongPressEndCommand"/>.
        /// </summary>
        public static readonly BindableProperty LongPressEndCommandParameterProperty = BindableProperty.Create(nameof(LongPressEndCommandParameter), typeof(object), typeof(AudioRecordingButton), null, BindingMode.OneWay);

        /// <summary>
        /// Command executed if the user moved the finger left in the last move action.
        /// </summary>
        public static readonly BindableProperty LongPressMovedLeftCommandProperty = BindableProperty.Create(nameof(LongPressMovedLeftCommand), typeof(ICustomCommand), typeof(AudioRecordingButton), null, BindingMode.OneWay);

        /// <summary>
        /// Command parameter of the <see cref="LongPressMovedLeftCommand"/>.
        /// </summary>
        public static readonly BindableProperty LongPressMovedLeftCommandParameterProperty = BindableProperty.Create(nameof(LongPressMovedLeftCommandParameter), typeof(object), typeof(AudioRecordingButton), null, BindingMode.OneWay);

        /// <summary>
        /// Command executed if the user moved the finger up in the last move action.
        /// </summary>
        public static readonly BindableProperty LongPressMovedUpCommandProperty = BindableProperty.Create(nameof(LongPressMovedUpCommand), typeof(ICustomCommand), typeof(AudioRecordingButton), null, BindingMode.OneWay);

        /// <summary>
        /// Command parameter of the <see cref="LongPressMovedUpCommand"/>.
        /// </summary>
        public static readonly BindableProperty LongPressMovedUpCommandParameterProperty = BindableProperty.Create(nameof(LongPressMovedUpCommandParameter), typeof(object), typeof(AudioRecordingButton), null, BindingMode.OneWay);

        #endregion BindableProperties
    }
}
