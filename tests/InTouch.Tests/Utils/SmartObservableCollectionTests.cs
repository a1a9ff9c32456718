/*
 * Tests a collection that reports reordering and can undo it, and that replaces its content in one
 * update. Item records whether it was disposed, so the update test can tell which items the
 * collection let go.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Xunit;

namespace InTouch.Tests.Utils
{
    public class SmartObservableCollectionTests
    {
        private sealed class Item : IDisposable
        {
            public bool Disposed { get; private set; }

            public void Dispose() => Disposed = true;
        }

        [Fact]
        public void MovesAreToldAndCanBeUndone()
        {
            var stops = new SmartObservableCollection<string> { "A", "B", "C" };
            var orderChanges = new List<(int, int)>();
            stops.OrderChanged += (s, e) => orderChanges.Add((e.OldIndex, e.NewIndex));

            // Move(0, 2) turns A, B, C into B, C, A, and Move(0, 1) then gives C, B, A.
            stops.Move(0, 2);
            stops.Move(0, 1);
            Assert.Equal(new[] { "C", "B", "A" }, stops);
            Assert.Equal(new[] { (0, 2), (0, 1) }, orderChanges);
            Assert.True(stops.HasOrderChanges);

            stops.UndoAll();
            Assert.Equal(new[] { "A", "B", "C" }, stops);
            // Undoing raises OrderChanged as well. The fourth event, (2, 0), reverses the first
            // move, so the moves are undone last first.
            Assert.Equal((2, 0), orderChanges[3]);
            Assert.False(stops.HasOrderChanges);
        }

        [Fact]
        public async Task AnUpdateResetsOnceAndDisposesWhatLeft()
        {
            Item kept = new Item(), dropped = new Item(), added = new Item();
            var items = new SmartObservableCollection<Item> { kept, dropped };
            var actions = new List<NotifyCollectionChangedAction>();
            items.CollectionChanged += (s, e) => actions.Add(e.Action);

            // Kept stays and dropped is replaced by added. The assertions expect a single Reset
            // notification and only the dropped item disposed.
            await items.UpdateAsync(new[] { kept, added });

            Assert.Equal(new[] { kept, added }, items);
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, actions);
            Assert.True(dropped.Disposed);
            Assert.False(kept.Disposed);
        }
    }
}
