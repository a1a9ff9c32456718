/*
 * Dictionary that also creates, adds and saves elements. TElement comes before TKey, reversing
 * IDictionary's order.
 */
using System.Collections.Generic;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    public interface IPersistentDictionary<TElement, TKey> : IDictionary<TKey, TElement>
        where TElement : class
    {
        TElement Create();

        void Save();

        void AddElem(TElement elem);
    }
}
