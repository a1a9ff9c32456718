namespace Pelbevio.InTouch.DataStorage
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Local dictionary with generic serialization and creation of elements.
    /// </summary>
    /// <typeparam name="TElement">Type of element.</typeparam>
    /// <typeparam name="TKey">Key type in dictionary.</typeparam>
    /// <typeparam name="TSerializableElement">Serialization type</typeparam>
    public class LocalDictionaryGeneric<TElement, TKey, TSerializableElement> : LocalDictionary<TElement, TKey, TSerializableElement>
        where TElement : class
        where TSerializableElement : class, TElement
    {
        /// <summary>
        /// Function to create a derived instance.
        /// </summary>
        private readonly Func<TElement> createFunc;

        /// <summary>
        /// Action used if an element should be added (persitedDictionary interface method).
        /// </summary>
        private readonly Action<LocalDictionaryGeneric<TElement, TKey, TSerializableElement>, TElement> addElemAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalDictionaryGeneric{TElement,TKey,TSerializableElement}"/> class.
        /// </summary>
        /// <param name="fileName">Name of file where serialization will be stored.</param>
        /// <param name="keySelector">Function to extract key from element.action </param>
        /// <param name="createFunc">Function to create object.</param>
        /// <param name="addElemAction">Action to add element</param>
        /// <param name="synchronizationContext">Synchronization context used by the timer.</param>
        /// <param name="equalityComparer">The equality comparer.</param>
        public LocalDictionaryGeneric(string fileName, string personalFolder, Func<TElement, TKey> keySelector, Func<TElement> createFunc, Action<LocalDictionaryGeneric<TElement, TKey, TSerializableElement>, TElement> addElemAction, SynchronizationContext synchronizationContext, IEqualityComparer<TKey> equalityComparer)
            : base(fileName, personalFolder, keySelector, synchronizationContext, equalityComparer)
        {
            // These are set after the base constructor has already loaded the file, so loading
            // cannot call Create or AddElem.
            this.createFunc = createFunc;
            this.addElemAction = addElemAction;
        }

        /// <summary>
        /// Uses the default key comparer.
        /// </summary>
        public LocalDictionaryGeneric(string fileName, string personalFolder, Func<TElement, TKey> keySelector, Func<TElement> createFunc, Action<LocalDictionaryGeneric<TElement, TKey, TSerializableElement>, TElement> addElemAction, SynchronizationContext synchronizationContext)
            : this(fileName, personalFolder, keySelector, createFunc, addElemAction, synchronizationContext, EqualityComparer<TKey>.Default)
        {
        }

        /// <summary>
        /// Create the new element by using <see cref="createFunc"/>.
        /// </summary>
        /// <returns>The newly created element.</returns>
        public override TElement Create()
        {
            // Throws if no create function was supplied.
            return this.createFunc.Invoke();
        }

        /// <summary>
        /// Add a new element by using <see cref="addElemAction"/>/
        /// </summary>
        /// <param name="elem">The new element.</param>
        public override void AddElem(TElement elem)
        {
            // The action receives this dictionary so it can choose the key and insertion itself; a
            // null action throws here.
            this.addElemAction.Invoke(this, elem);
        }
    }
}
