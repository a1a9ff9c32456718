/*
 * Keeps a thread-safe in-memory queue of elements that is mirrored to an XML file. The constructor
 * loads the saved elements through the serialization helper and enqueues them. Add appends an
 * element and rewrites the whole file, and SaveAll writes the current contents back. Only elements
 * whose runtime type is TSerializableElement are written; elements of other TElement types stay in
 * memory only.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Pelbevio.InTouch.DataStorage
{
    public class PersistentCollection<TElement, TSerializableElement>
        : ConcurrentQueue<TElement>, IPersistentCollection<TElement>
        where TElement : class
        where TSerializableElement : class, TElement
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(PersistentCollection<TElement, TSerializableElement>));

        private readonly XmlSerializationHelper<TSerializableElement> serializationHelper;

        /// <summary>
        /// Factory used by Create; the collection does not enqueue what it returns.
        /// </summary>
        private readonly Func<TElement> creator;

        public PersistentCollection(string fileName, string personalFolder, Func<TElement> creator, SynchronizationContext synchronizationContext)
        {
            this.creator = creator;
            this.serializationHelper = new XmlSerializationHelper<TSerializableElement>(fileName, personalFolder, synchronizationContext);

            TSerializableElement[] elements = serializationHelper.LoadCollectionFromXmlFile();

            // A null or empty load leaves the queue empty.
            if (elements != null && elements.Any())
            {
                foreach (TSerializableElement element in elements)
                {
                    this.Enqueue(element);
                }
            }
        }

        public TElement Create()
        {
            return creator();
        }

        public void Add(TElement obj)
        {
            // Contains compares by element equality over the queue's contents, so an element
            // already present is not queued twice, but the file is rewritten either way.
            if (!this.Contains(obj))
            {
                Enqueue(obj);
            }

            this.SaveAll();
        }

        public void SaveAll()
        {
            try
            {
                IEnumerable<TSerializableElement> elements = this.OfType<TSerializableElement>();

                // The sort is chosen from the first element only: when it implements
                // IComparable<TSerializableElement>, the default comparer orders the saved array
                // from greatest to smallest.
                if ((this.Any()) && (this.First() is IComparable<TSerializableElement>))
                {
                    elements = elements.OrderByDescending(e => e);
                }

                this.serializationHelper.SaveArrayToXmlFile(elements.ToArray());
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        public void Dispose()
        {
        }
    }
}
