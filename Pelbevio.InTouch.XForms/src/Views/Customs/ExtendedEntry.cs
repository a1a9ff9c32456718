/*
 * An Entry with bindable settings for the keyboard's return key (its type, a command and a
 * parameter) and for use of the full-screen keyboard. A public method lets outside code raise the
 * entry's Completed event.
 */
using System.Windows.Input;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    /// <summary>
    /// An entry whose keyboard return key has a type and runs a command; the platform renderer reads
    /// these and calls <see cref="InvokeCompleted"/> after the command.
    /// </summary>
    public class ExtendedEntry : Entry
    {
        /// <summary>
        /// Starts with the default return key type.
        /// </summary>
        public static readonly BindableProperty ReturnKeyTypeProperty = BindableProperty.Create(nameof(ReturnKeyType), typeof(ReturnKeyType), typeof(ExtendedEntry), ReturnKeyType.Default);
        /// <summary>
        /// The full-screen keyboard is used unless this is set to false.
        /// </summary>
        public static readonly BindableProperty UseFullScreenKeyboardProperty = BindableProperty.Create(nameof(UseFullScreenKeyboard), typeof(bool), typeof(ExtendedEntry), true);
        public static readonly BindableProperty ReturnKeyCommandProperty = BindableProperty.Create(nameof(ReturnKeyCommand), typeof(ICommand), typeof(ExtendedEntry));
        public static readonly BindableProperty ReturnKeyCommandParameterProperty = BindableProperty.Create(nameof(ReturnKeyCommandParameter), typeof(object), typeof(ExtendedEntry));

        public ReturnKeyType ReturnKeyType { get => (ReturnKeyType)GetValue(ReturnKeyTypeProperty); set => SetValue(ReturnKeyTypeProperty, value); }

        public bool UseFullScreenKeyboard { get => (bool)GetValue(UseFullScreenKeyboardProperty); set => SetValue(UseFullScreenKeyboardProperty, value); }

        /// <summary>
        /// Any ICommand may be bound; ReturnKeyCommandParameter is the value meant to be passed to
        /// it.
        /// </summary>
        public ICommand ReturnKeyCommand { get => (ICommand)GetValue(ReturnKeyCommandProperty); set => SetValue(ReturnKeyCommandProperty, value); }

        public object ReturnKeyCommandParameter { get => GetValue(ReturnKeyCommandParameterProperty); set => SetValue(ReturnKeyCommandParameterProperty, value); }

        /// <summary>
        /// Completed cannot be raised from outside the Entry, so this goes through
        /// IEntryController.SendCompleted.
        /// </summary>
        public void InvokeCompleted()
        {
            ((IEntryController)this).SendCompleted();
        }
    }
}
