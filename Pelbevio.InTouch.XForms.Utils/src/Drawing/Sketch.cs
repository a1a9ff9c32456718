/*
 * Keeps a multi-page drawing with one current page and forwards drawing, undo and redo to that
 * page. One lock guards the pages, the current page and its index. Every public method, and every
 * property except Pages, takes the lock, and nested calls reenter the same monitor. Setting
 * Current or Position recomputes the other and clamps the index into the list. Serialization holds
 * the lock from OnSerializing until OnSerialized or OnError; deserialization replaces the
 * constructor's pages and then selects the first one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using SkiaSharp;
using Pelbevio.InTouch.XForms.Utils.Extensions;

namespace Pelbevio.InTouch.XForms.Utils.Drawing
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class Sketch : IDisposable
    {
        private readonly object locker = new object();
        private SketchPage current;
        /// <summary>
        /// Index of current in Pages; setting Position while Pages is empty makes it -1.
        /// </summary>
        private int position;

        /// <summary>
        /// Starts with one blank page selected.
        /// </summary>
        public Sketch()
            : this(new SketchPage())
        {
        }

        [JsonProperty]
        public Collection<SketchPage> Pages { get; private set; } = new Collection<SketchPage>();

        public Sketch(SketchPage page)
        {
            AddPage(page);
        }

        /// <summary>
        /// The given collection becomes the first page's strokes without being copied.
        /// </summary>
        public Sketch(Collection<DrawingContext> drawingContexts)
        {
            AddPage(new SketchPage(drawingContexts));
        }

        /// <summary>
        /// Yields stamp ids lazily, repeating an id for every stroke that uses it. The lock is
        /// taken on the first MoveNext and held until enumeration ends or the enumerator is
        /// disposed, blocking other threads' sketch calls meanwhile.
        /// </summary>
        public IEnumerable<string> UsedStampIds
        {
            get
            {
                lock (locker)
                {
                    foreach (SketchPage page in Pages)
                    {
                        foreach (DrawingContext context in page.DrawingContexts)
                        {
                            if (context.Stamp != null)
                            {
                                yield return context.Stamp.Id;
                            }
                        }
                    }
                }
            }
        }

        public SketchPage Current
        {
            get
            {
                lock (locker)
                {
                    return current;
                }
            }

            private set
            {
                lock (locker)
                {
                    // A page not in Pages gets IndexOf -1, which clamps to 0; with Pages empty the
                    // upper bound of -1 wins.
                    if (value != null)
                    {
                        position = Math.Min(Pages.Count - 1, Math.Max(0, Pages.IndexOf(value)));
                    }
                    else
                    {
                        // Clearing the selection resets the index to 0.
                        position = 0;
                    }

                    current = value;
                }
            }
        }

        public int Position
        {
            get
            {
                lock (locker)
                {
                    return position;
                }
            }

            private set
            {
                lock (locker)
                {
                    // Clamps into [0, Count - 1]: with three pages, 5 becomes 2 and -1 becomes 0.
                    // With no pages the result is -1 and current is cleared.
                    int i = Math.Min(Pages.Count - 1, Math.Max(0, value));

                    if (Pages.Count > 0)
                    {
                        current = Pages[i];
                    }
                    else
                    {
                        current = null;
                    }

                    position = i;
                }
            }
        }

        public bool CanNext
        {
            get
            {
                lock (locker)
                {
                    return Position < Pages.Count - 1;
                }
            }
        }

        public bool CanPrev
        {
            get
            {
                lock (locker)
                {
                    return Position > 0;
                }
            }
        }

        public bool CanRemovePage
        {
            get
            {
                lock (locker)
                {
                    // The last remaining page cannot be removed; RemovePage checks the same count.
                    return Pages.Count > 1;
                }
            }
        }

        public bool CanUndo
        {
            get
            {
                lock (locker)
                {
                    // Undo is possible when the current page has strokes, and Redo when it has
                    // undone strokes.
                    return Current?.DrawingContexts?.Any() ?? false;
                }
            }
        }

        public bool CanRedo
        {
            get
            {
                lock (locker)
                {
                    return Current?.Undos?.Any() ?? false;
                }
            }
        }

        public bool IsBlank
        {
            get
            {
                lock (locker)
                {
                    // A sketch with no pages, or whose pages have no strokes or only empty paths,
                    // counts as blank.
                    return Pages.All(p => p.IsBlank());
                }
            }
        }

        public void Dispose()
        {
            lock (locker)
            {
                Pages.DisposeSafely();
            }
        }

        public void Undo()
        {
            lock (locker)
            {
                // Does nothing without a current page. SketchPage.Undo expects at least one
                // stroke, so callers check CanUndo first.
                Current?.Undo();
            }
        }

        public void Redo()
        {
            lock (locker)
            {
                // Likewise, callers check CanRedo first.
                Current?.Redo();
            }
        }

        public void AddPage()
        {
            lock (locker)
            {
                // The new page goes right after the current one and becomes current.
                AddPage(new SketchPage());
            }
        }

        public void AddPage(SketchPage page)
        {
            lock (locker)
            {
                // Inserts after the current page. On an empty list it inserts at 0, and Position++
                // asks for 1, which clamps back to 0. With pages A and B and A current, the new
                // page lands at 1 and becomes current.
                Pages.Insert(Math.Min(Pages.Count, Position + 1), page);

                Position++;
            }
        }

        public void Next()
        {
            lock (locker)
            {
                // The clamping in the Position setter makes Next at the last page, and Prev at the
                // first, leave the selection unchanged.
                Position++;
            }
        }

        public void Prev()
        {
            lock (locker)
            {
                Position--;
            }
        }

        public void RemovePage()
        {
            lock (locker)
            {
                // The index is saved before removal so the page that slides into it becomes
                // current. Removing the last page selects the new last one; for example, index 2
                // of three pages becomes index 1.
                int i = Position;
                SketchPage current = Current;

                if (Pages.Count > 1)
                {
                    Pages.RemoveAt(i);
                    // Only a page actually removed is disposed; with a single page nothing changes
                    // and Position is just set again.
                    current.DisposeSafely();
                }

                Position = i;
            }
        }

        public void Clear()
        {
            lock (locker)
            {
                // Resetting Current first sets the index to 0; afterwards the sketch has no pages,
                // and drawing calls do nothing until AddPage runs.
                Current = null;

                Pages.DisposeSafely();
                Pages.Clear();
            }
        }

        /// <summary>
        /// Drawing calls go to the current page and are skipped when there is none.
        /// </summary>
        public void Start(Brush brush, SKPoint point, float width)
        {
            lock (locker)
            {
                Current?.Start(brush, point, width);
            }
        }

        public void Start(Stamp stamp, SKPoint point, float width)
        {
            lock (locker)
            {
                Current?.Start(stamp, point, width);
            }
        }

        public void AddPoint(SKPoint point, float width, bool force = false)
        {
            lock (locker)
            {
                Current?.AddPoint(point, width, force);
            }
        }

        public void Erase(Brush brush, SKPoint point, float width)
        {
            lock (locker)
            {
                Current?.Erase(brush, point, width);
            }
        }

        public void End()
        {
            lock (locker)
            {
                Current?.End();
            }
        }

        [System.Runtime.Serialization.OnSerializing]
        internal void OnSerializingMethod(System.Runtime.Serialization.StreamingContext context)
        {
            // The lock stays held for the whole write so pages can't change meanwhile.
            // OnSerializedMethod or OnErrorMethod releases it, and that must happen on the same
            // thread.
            System.Threading.Monitor.Enter(locker);
        }

        [System.Runtime.Serialization.OnSerialized]
        internal void OnSerializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            System.Threading.Monitor.Exit(locker);
        }

        /// <summary>
        /// A failed serialization never reaches OnSerialized, so the lock taken in OnSerializing is
        /// released here.
        /// </summary>
        [Newtonsoft.Json.Serialization.OnError]
        internal void OnErrorMethod(System.Runtime.Serialization.StreamingContext context, Newtonsoft.Json.Serialization.ErrorContext errorContext)
        {
            if (System.Threading.Monitor.IsEntered(locker))
            {
                System.Threading.Monitor.Exit(locker);
            }
        }

        [System.Runtime.Serialization.OnDeserializing]
        internal void OnDeserializingMethod(System.Runtime.Serialization.StreamingContext context)
        {
            // The parameterless constructor has already added a blank page; the list is emptied
            // before the JSON pages are read.
            Pages.Clear();
        }

        [System.Runtime.Serialization.OnDeserialized]
        internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            // Selects the first page read, or none when the JSON held no pages; the index follows
            // through the Current setter.
            Current = Pages.FirstOrDefault();
        }
    }
}
