/*
 * Adds memoization on top of the typed converter base. Each forward or backward conversion is
 * looked up by key in its own concurrent dictionary and computed only on a miss. Subclasses pick
 * the key by overriding GetConvertKey or GetConvertBackKey, and a map is trimmed before an insert
 * once it grows past a limit.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Pelbevio.InTouch.XForms.Utils.Converters
{
    public abstract class GenericCacheValueConverter<T, TK> : GenericValueConverter<T, TK>
    {
        /// <summary>
        /// A map is trimmed only when it holds more than MaxSize entries, so it can reach 51. For
        /// example, with 51 entries a miss trims the map to 25, then the new entry makes 26.
        /// </summary>
        private const int MaxSize = 50;
        private const int SizeAfterCollect = 25;
        private bool cachingEnabled = true;

        private ConcurrentDictionary<object, TK> ConvertMapping { get; } = new ConcurrentDictionary<object, TK>();

        private ConcurrentDictionary<object, T> ConvertBackMapping { get; } = new ConcurrentDictionary<object, T>();

        public bool CachingEnabled
        {
            get { return cachingEnabled; }
            set { SetValue(ref cachingEnabled, value, "CachingEnabled"); }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            T convert = default(T);

            // A value not of type T is converted as default(T), as in the base class.
            if (value is T)
            {
                T typedValue = (T)value;
                convert = typedValue;
            }

            // The default key is the value itself and ignores targetType, parameter and culture; a
            // subclass whose output depends on those must put them in the key.
            object key = GetConvertKey(convert, targetType, parameter, culture);

            return GetValue(key, ConvertMapping, () => Convert(convert, targetType, parameter, culture));
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TK convert = default(TK);

            if (value is TK)
            {
                TK typedValue = (TK)value;
                convert = typedValue;
            }

            object key = GetConvertBackKey(convert, targetType, parameter, culture);

            return GetValue(key, ConvertBackMapping, () => ConvertBack(convert, targetType, parameter, culture));
        }

        protected virtual object GetConvertKey(T value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        protected virtual object GetConvertBackKey(TK value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        private static void Collect<T1>(IDictionary<object, T1> mapping)
        {
            if (mapping.Count > MaxSize)
            {
                // Keys are copied first so removal doesn't disturb the loop. Which entries go
                // depends on the dictionary's enumeration order, not on age or use.
                foreach (object key in mapping.Keys.ToList())
                {
                    mapping.Remove(key);
                    if (mapping.Count <= SizeAfterCollect)
                    {
                        break;
                    }
                }
            }
        }

        private T1 GetValue<T1>(object key, IDictionary<object, T1> mapping, Func<T1> convertFunc)
        {
            // A null key or disabled caching skips both the lookup and the insert.
            if (key == null || !CachingEnabled)
            {
                return convertFunc();
            }

            T1 convertValue;

            if (!mapping.TryGetValue(key, out convertValue))
            {
                Collect(mapping);

                convertValue = convertFunc();

                mapping.Add(key, convertValue);
            }

            return convertValue;
        }
    }
}
