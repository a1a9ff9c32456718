/*
 * Turns a bool into a value looked up in the application's resource dictionary, choosing between
 * two configurable keys. The lookup goes through DictionaryUtility with DefaultValue passed along.
 * Results are cached per bool value by the base class, and the converter works in one direction
 * only.
 */
using System;
using System.Globalization;
using Pelbevio.InTouch.XForms.Utils.Utilities.Dictionary;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    public sealed class BooleanToResourceConverter<T> : GenericCacheValueConverter<bool, T>
    {
        private string dictionaryKeyFalse = string.Empty;

        private string dictionaryKeyTrue = string.Empty;

        private T defaultValue;

        public string DictionaryKeyFalse
        {
            get
            {
                return dictionaryKeyFalse;
            }

            set
            {
                SetValue(ref dictionaryKeyFalse, value, "DictionaryKeyFalse");
            }
        }

        public string DictionaryKeyTrue
        {
            get
            {
                return dictionaryKeyTrue;
            }

            set
            {
                SetValue(ref dictionaryKeyTrue, value, "DictionaryKeyTrue");
            }
        }

        public T DefaultValue
        {
            get
            {
                return defaultValue;
            }

            set
            {
                SetValue(ref defaultValue, value, "DefaultValue");
            }
        }

        protected override T Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            // Application.Current must be set when this runs; true selects DictionaryKeyTrue and
            // false selects DictionaryKeyFalse.
            return DictionaryUtility.ResolveValueFromDictionary(Application.Current.Resources, value ? DictionaryKeyTrue : DictionaryKeyFalse, DefaultValue, null);
        }

        protected override bool ConvertBack(T value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws on any conversion back, so bindings using this converter must be one-way.
            throw new NotImplementedException("File a feature request if you really need a two-way binding for this.");
        }
    }
}
