/*
 * Lets a caller build a file-backed dictionary without subclassing: making a new element and
 * adding or merging one are supplied as delegates, while loading, keying and saving stay with the
 * base class.
 */
namespace Pelbevio.InTouch.DataStorage
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Local dictionary whose elements are made and added by the given functions.
    /// </summary>
    public class LocalDictionaryGeneric<TElement, TKey, TSerializableElement> : LocalDictionary<TElement, TKey, TSerializableElement>
        where TElement : class
        where TSerializableElement : class, TElement
    {
        private readonly Func<TElement> createFunc;

        private readonly Action<LocalDictionaryGeneric<TElement, TKey, TSerializableElement>, TElement> addElemAction;

        /// <summary>
        /// The base constructor loads the file before these two delegates are stored, which works
        /// because loading uses only the key selector; neither delegate is called until Create or
        /// AddElem.
        /// </summary>
        public LocalDictionaryGeneric(string fileName, string personalFolder, Func<TElement, TKey> keySelector, Func<TElement> createFunc, Action<LocalDictionaryGeneric<TElement, TKey, TSerializableElement>, TElement> addElemAction)
            : base(fileName, personalFolder, keySelector, EqualityComparer<TKey>.Default)
        {
            this.createFunc = createFunc;
            this.addElemAction = addElemAction;
        }

        public override TElement Create()
        {
            return this.createFunc.Invoke();
        }

        /// <summary>
        /// The dictionary itself is passed in, so the action can add, replace or merge into it.
        /// </summary>
        public override void AddElem(TElement elem)
        {
            this.addElemAction.Invoke(this, elem);
        }
    }
}
