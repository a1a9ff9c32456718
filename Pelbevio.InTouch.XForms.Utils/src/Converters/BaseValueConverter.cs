using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    /// <summary>
    /// The base class for all value converter
    /// </summary>
    public abstract class BaseValueConverter : IValueConverter, INotifyPropertyChanged
    {
        /// <inheritdoc />
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        /// <inheritdoc />
        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets and sets a property representation
        /// </summary>
        /// <typeparam name="TValue">The type of the underlying property value</typeparam>
        /// <param name="storage">The reference to the property value</param>
        /// <param name="value">The new value</param>
        /// <param name="propertyName">The property name</param>
        protected void SetValue<TValue>(ref TValue storage, TValue value, [CallerMemberName] string propertyName = null)
        {
            // Returns without storing or notifying when the value is equal by object.Equals or the
            // property name is blank, so no notice ever carries an empty name.
            if (Equals(storage, value) || string.IsNullOrWhiteSpace(propertyName))
            {
                return;
            }

            storage = value;
            this.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Invokes the property changed method on the main thread
        /// </summary>
        /// <param name="propertyName">The property name</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Skips queueing work on the main thread when nobody is subscribed.
            if (PropertyChanged == null)
            {
                return;
            }

            // The handler is read again inside the queued call because listeners may unsubscribe
            // before it runs on the main thread.
            DeviceEx.InvokeOnMainThreadAsync(
                () => PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(propertyName)),
                false);
        }
    }
}
