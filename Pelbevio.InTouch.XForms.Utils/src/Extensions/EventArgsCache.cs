/*
 * Shared event argument instances for collection notifications, so raising Count, indexer
 * ("Item[]") and Reset notifications does not allocate new args on every change.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace Pelbevio.InTouch.XForms.Utils.Extensions
{
    internal static class EventArgsCache
    {
        internal static readonly PropertyChangedEventArgs CountPropertyChanged = new PropertyChangedEventArgs("Count");
        internal static readonly PropertyChangedEventArgs IndexerPropertyChanged = new PropertyChangedEventArgs("Item[]");
        internal static readonly NotifyCollectionChangedEventArgs ResetCollectionChanged = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
    }
}
