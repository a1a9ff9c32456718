namespace Pelbevio.InTouch.DataStorage
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.Mobile.Common.Logger;
    using Pelbevio.Mobile.Contracts.Logger;

    /// <summary>
    /// Dictionary loaded from its file when built; SaveAsync writes it back.
    /// </summary>
    /// <typeparam name="TElement">Type of element to store.</typeparam>
    /// <typeparam name="TKey">Type of key in dictionary.</typeparam>
    /// <typeparam name="TSerializableElement">Type used on serialization.</typeparam>
    public abstract class LocalDictionary<TElement, TKey, TSerializableElement> : ConcurrentDictionary<TKey, TElement>, IPersistentDictionary<TElement, TKey>
        where TElement : class
        where TSerializableElement : class, TElement
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(LocalDictionary<TElement, TKey, TSerializableElement>));

        private readonly XmlSerializationHelper<TSerializableElement> serializationHelper;

        private readonly Func<TElement, TKey> keySelector;

        protected LocalDictionary(string fileName, string personalFolder, Func<TElement, TKey> keySelector, IEqualityComparer<TKey> equalityComparer)
            : base(equalityComparer)
        {
            this.keySelector = keySelector;
            this.serializationHelper = new XmlSerializationHelper<TSerializableElement>(fileName, personalFolder);
            this.Load();
        }

        /// <summary>
        /// When the file was created; DateTime.MinValue before the first save.
        /// </summary>
        public DateTime CreationTime => this.serializationHelper.CreationTime;

        public abstract TElement Create();

        public abstract void AddElem(TElement elem);

        /// <summary>
        /// Adds an element under its key; an element already stored under that key stays.
        /// </summary>
        public virtual void Add(TElement obj)
        {
            this.TryAdd(this.keySelector.Invoke(obj), obj);
        }

        public virtual Task SaveAsync()
        {
            try
            {
                // Only elements of the serializable type are written; comparable ones in their order.
                IEnumerable<TSerializableElement> elements = this.Values.OfType<TSerializableElement>();
                if (this.Values.FirstOrDefault() is IComparable<TSerializableElement>)
                {
                    elements = elements.OrderBy(e => e);
                }

                return this.serializationHelper.SaveArrayToXmlFileAsync(elements.ToArray());
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return Task.CompletedTask;
            }
        }

        public virtual Task ClearStorageAsync()
        {
            this.Clear();
            return this.SaveAsync();
        }

        /// <summary>
        /// Replaces the content with what the file holds.
        /// </summary>
        protected void Load()
        {
            this.Clear();
            foreach (var elem in this.serializationHelper.LoadCollectionFromXmlFile())
            {
                // The first of two loaded elements with one key is kept.
                this.TryAdd(this.keySelector.Invoke(elem), elem);
            }
        }
    }
}
