/*
 * Reorderable collection with a move history that Undo, UndoAll and ClearMoveHistory act on, and
 * an OrderChanged event.
 */
using System;

namespace Pelbevio.Mobile.Contracts
{
    public interface IOrderable
    {
        event EventHandler<OrderChangedEventArgs> OrderChanged;

        bool HasOrderChanges { get; }

        void ClearMoveHistory();

        void Move(int oldIndex, int newIndex);

        void Undo();

        void UndoAll();
    }
}
