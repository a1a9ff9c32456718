using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.XForms.Utils.Extensions
{
    /// <summary>
    /// An observable collection that takes a new content with a single Reset, names its group
    /// and keeps the moves made by the user, so they can be told, kept or undone.
    /// </summary>
    public class SmartObservableCollection<T> : ObservableCollection<T>, IGroupable, IOrderable
    {
        private readonly Func<string> nameProvider;
        private readonly Stack<(int OldIndex, int NewIndex)> moves = new Stack<(int OldIndex, int NewIndex)>();

        public SmartObservableCollection()
        {
        }

        public SmartObservableCollection(Func<string> nameProvider)
        {
            this.nameProvider = nameProvider;
        }

        /// <summary>
        /// Raised after each move, also after one that undoes a move.
        /// </summary>
        public event EventHandler<OrderChangedEventArgs> OrderChanged;

        public string Name => nameProvider?.Invoke();

        public bool HasOrderChanges => moves.Count > 0;

        public void ClearMoveHistory()
        {
            moves.Clear();
        }

        /// <summary>
        /// Moves the item of the last recorded move back.
        /// </summary>
        public void Undo()
        {
            if (moves.Count > 0)
            {
                var (oldIndex, newIndex) = moves.Pop();
                base.MoveItem(newIndex, oldIndex);
                OrderChanged?.Invoke(this, new OrderChangedEventArgs(newIndex, oldIndex));
            }
        }

        /// <summary>
        /// Moves the items back to where they were before the recorded moves.
        /// </summary>
        public void UndoAll()
        {
            while (moves.Count > 0)
            {
                Undo();
            }
        }

        /// <summary>
        /// Takes the items as the new content; the move history is dropped.
        /// </summary>
        public void ReplaceSource(IEnumerable<T> items)
        {
            CheckReentrancy();
            Items.Clear();
            foreach (var item in items)
            {
                Items.Add(item);
            }

            moves.Clear();
            OnPropertyChanged(EventArgsCache.CountPropertyChanged);
            OnPropertyChanged(EventArgsCache.IndexerPropertyChanged);
            OnCollectionChanged(EventArgsCache.ResetCollectionChanged);
        }

        /// <summary>
        /// Takes the items on the main thread, unless they equal the content; items that are no
        /// longer held are disposed when disposeRemoved is set. True when the content changed.
        /// </summary>
        public Task<bool> UpdateAsync(IEnumerable<T> items, bool disposeRemoved = true)
        {
            var list = items?.ToList() ?? new List<T>();
            return DeviceEx.InvokeOnMainThreadAsync(() =>
            {
                var removed = this.Except(list).ToList();
                var changed = !this.SequenceEqual(list);
                if (changed)
                {
                    ReplaceSource(list);
                }

                if (disposeRemoved)
                {
                    removed.OfType<IDisposable>().DisposeSafely();
                }

                return changed;
            }, true);
        }

        /// <summary>
        /// Lets bound views read every item again.
        /// </summary>
        public void Refresh() => OnCollectionChanged(EventArgsCache.ResetCollectionChanged);

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);
            moves.Push((oldIndex, newIndex));
            OrderChanged?.Invoke(this, new OrderChangedEventArgs(oldIndex, newIndex));
        }
    }
}
