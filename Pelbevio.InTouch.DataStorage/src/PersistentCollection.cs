/*
 * A thread-safe first-in, first-out queue that is kept in one XML file: the constructor refills it
 * from the file, AddAsync enqueues an element and rewrites the whole file, and SaveAsync writes
 * each element of the serializable type. New elements, given an optional GPS position, are made by
 * the creator passed in, and are not queued until AddAsync.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.DataStorage
{
    public class PersistentCollection<TElement, TSerializableElement>
        : ConcurrentQueue<TElement>, IPersistentCollection<TElement>
        where TElement : class
        where TSerializableElement : class, TElement
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(PersistentCollection<TElement, TSerializableElement>));

        private readonly XmlSerializationHelper<TSerializableElement> serializationHelper;

        private readonly Func<(decimal Latitude, decimal Longitude)?, TElement> creator;

        public PersistentCollection(string fileName, string personalFolder, Func<(decimal Latitude, decimal Longitude)?, TElement> creator)
        {
            this.creator = creator;
            this.serializationHelper = new XmlSerializationHelper<TSerializableElement>(fileName, personalFolder);

            // Restores the saved elements, so queued entries survive a restart.
            foreach (TSerializableElement element in this.serializationHelper.LoadCollectionFromXmlFile())
            {
                this.Enqueue(element);
            }
        }

        public TElement Create((decimal Latitude, decimal Longitude)? gps)
        {
            return this.creator(gps);
        }

        public Task AddAsync(TElement element)
        {
            // An element already queued is not added twice; the file is rewritten either way.
            if (!this.Contains(element))
            {
                this.Enqueue(element);
            }

            return this.SaveAsync();
        }

        public Task SaveAsync()
        {
            try
            {
                // Elements of any other type stay in the queue but are not written to the file.
                IEnumerable<TSerializableElement> elements = this.OfType<TSerializableElement>();

                // Comparable elements are written in their order (the status classes: oldest first).
                if (this.FirstOrDefault() is IComparable<TSerializableElement>)
                {
                    // Whether to sort is judged from the first element only; an empty queue is not
                    // sorted and writes an empty array.
                    elements = elements.OrderBy(e => e);
                }

                return this.serializationHelper.SaveArrayToXmlFileAsync(elements.ToArray());
            }
            catch (Exception ex)
            {
                // Only errors raised while the array is built are caught here; a failure inside
                // the returned write task reaches whoever awaits it.
                log.Error(ex);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Holds nothing to release, and the queue is not saved here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
