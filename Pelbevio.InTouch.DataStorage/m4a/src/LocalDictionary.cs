namespace Pelbevio.InTouch.DataStorage
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading;
    using System.Linq;

    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.Mobile.Common.Logger;
    using Pelbevio.Mobile.Contracts.Logger;

    /// <summary>
    /// Local dictionary with automatic load and optional save.
    /// </summary>
    /// <typeparam name="TElement">Type of element to store.</typeparam>
    /// <typeparam name="TKey">Type of key in dictionary.</typeparam>
    /// <typeparam name="TSerializableElement">Type used on serialization.</typeparam>
    public abstract class LocalDictionary<TElement, TKey, TSerializableElement> : ConcurrentDictionary<TKey, TElement>, IPersistentDictionary<TElement, TKey>
        where TElement : class
        where TSerializableElement : class, TElement
    {
        /// <summary>
        /// Logger instance for the class.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(LocalDictionary<TElement, TKey, TSerializableElement>));

        /// <summary>
        /// Serialization helper.
        /// </summary>
        private readonly XmlSerializationHelper<TSerializableElement> serializationHelper;

        /// <summary>
        /// Function to extract key from element.
        /// </summary>
        private readonly Func<TElement, TKey> keySelector;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalDictionary{TElement,TKey,TSerializableElement}"/> class.
        /// </summary>
        /// <param name="fileName">
        /// Name of xml file where elements get stored.
        /// </param>
        /// <param name="keySelector">
        /// Function used to extract key when element is added.
        /// </param>
        /// <param name="synchronizationContext">
        /// Optional synchronization context.
        /// </param>
        /// <param name="equalityComparer">The equality comparer.</param>
        protected LocalDictionary(string fileName, string personalFolder, Func<TElement, TKey> keySelector, SynchronizationContext synchronizationContext, IEqualityComparer<TKey> equalityComparer)
            : base(equalityComparer)
        {
            // Set before loading because the loaded elements are keyed with it.
            this.keySelector = keySelector;
            this.serializationHelper = new XmlSerializationHelper<TSerializableElement>(fileName, personalFolder, synchronizationContext);
            // Loads the XML once at construction; later changes reach the file only through Save.
            var elements = this.serializationHelper.LoadCollectionFromXmlFile();

            if (elements != null && elements.Any())
            {
                foreach (var elem in elements)
                {
                    // TryAdd keeps the first element when two loaded elements share a key; later
                    // duplicates are dropped.
                    this.TryAdd(this.keySelector.Invoke(elem), elem);
                }
            }
        }

        /// <summary>
        /// Create a new element.
        /// </summary>
        /// <returns>The newly created element.</returns>
        public abstract TElement Create();

        /// <summary>
        /// Add a new element (proper key selection should happen here).
        /// </summary>
        /// <param name="elem">The new element.</param>
        public abstract void AddElem(TElement elem);

        /// <summary>
        /// Add an element (key will be computed with the function <see cref="keySelector"/>).
        /// </summary>
        /// <param name="obj">The new element.</param>
        public virtual void Add(TElement obj)
        {
            // TryAdd leaves an existing entry untouched, so Add never replaces an element with the
            // same key.
            this.TryAdd(this.keySelector.Invoke(obj), obj);
        }

        /// <summary>
        /// Save all elements in the list.
        /// </summary>
        public virtual void Save()
        {
            try
            {
                // Only elements of the serializable type are written; other TElement instances are
                // not persisted.
                IEnumerable<TSerializableElement> elements = this.Values.OfType<TSerializableElement>();
                // Sorting is decided from the first value only, and happens only if that value
                // compares against the serializable type.
                if (this.Values.Any() && this.Values.First() is IComparable<TSerializableElement>)
                {
                    elements = elements.OrderBy(e => e);
                }

                this.serializationHelper.SaveArrayToXmlFile(elements.ToArray());
            }
            catch (Exception ex)
            {
                // Save failures are logged and swallowed, so the caller cannot tell the file was
                // not written.
                log.Error(ex);
            }
        }
    }
}
