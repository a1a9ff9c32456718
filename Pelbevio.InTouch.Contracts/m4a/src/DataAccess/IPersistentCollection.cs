/*
 * Producer-consumer collection, with TryAdd and TryTake, that also creates elements, adds them,
 * saves all and is disposable.
 */
using System;
using System.Collections.Concurrent;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    public interface IPersistentCollection<TElement> : IProducerConsumerCollection<TElement>, IDisposable
        where TElement : class
    {
        TElement Create();

        void Add(TElement element);

        void SaveAll();
    }
}
