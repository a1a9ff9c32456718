/*
 * A one-way binding converter that returns true for a null value and false for anything else;
 * converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using Pelbevio.InTouch.XForms.Utils.Converters;

namespace Pelbevio.InTouch.XForms.Views.Converters
{
    /// <summary>
    /// True when the value is null.
    /// </summary>
    internal sealed class NullConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value == null;

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
