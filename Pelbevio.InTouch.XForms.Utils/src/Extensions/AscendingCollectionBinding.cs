/*
 * A markup extension that, used in XAML, yields a one-way Binding on Path with itself as the
 * converter. ProvideValue compiles FilterPredicate with DynamicExpresso into a delegate, and
 * Convert later applies that delegate to every item of the bound collection. Convert returns a new
 * ObservableCollection that is rebuilt whenever the source raises CollectionChanged. The predicate
 * field is set by ProvideValue and read by each later Convert, so the filter must be parsed before
 * the binding first converts.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using DynamicExpresso;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Utils.Extensions
{
    /// <summary>
    /// Binds to a collection and shows, in its order, the items that pass FilterPredicate (a C#
    /// lambda such as 'x=>x!=null'); the shown items follow the changes of the collection.
    /// </summary>
    [ContentProperty(nameof(Path))]
    public sealed class AscendingCollectionBinding : IMarkupExtension<BindingBase>, IValueConverter
    {
        /// <summary>
        /// Stays null when FilterPredicate is blank; Refresh then lets every item through.
        /// </summary>
        private Func<object, bool> predicate;

        public string Path { get; set; }

        public string FilterPredicate { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            if (!string.IsNullOrWhiteSpace(FilterPredicate))
            {
                // A count of 2 splits only at the first "=>": 'x=>x!=null' gives parameter 'x' and
                // body 'x!=null', and any later arrow stays in the body.
                var parts = FilterPredicate.Split(new[] { "=>" }, 2, StringSplitOptions.None);
                // The body is compiled with one parameter, named by the trimmed text before the
                // arrow, whose type is object.
                predicate = new Interpreter().ParseAsDelegate<Func<object, bool>>(parts[1], parts[0].Trim());
            }

            return new Binding(Path, BindingMode.OneWay, this);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, or any value that is not enumerable, gives no collection.
            if (value is not IEnumerable source)
            {
                return null;
            }

            var view = new ObservableCollection<object>();
            // Clears and refills the view, so its item order always matches the source order.
            void Refresh()
            {
                view.Clear();
                foreach (var item in source.Cast<object>().Where(i => predicate?.Invoke(i) ?? true))
                {
                    view.Add(item);
                }
            }

            if (source is INotifyCollectionChanged changing)
            {
                // Any change of any kind rebuilds the whole view instead of applying just that
                // change.
                changing.CollectionChanged += (s, e) => Refresh();
            }

            Refresh();
            return view;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
