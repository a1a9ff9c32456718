/*
 * A base for view models that raises PropertyChanged through a Xamarin.Forms WeakEventManager, so
 * subscribers are held weakly. SetValue stores a differing value and calls OnPropertyChanged,
 * which either queues the name while batching or posts work to the main thread. That work raises
 * the event, runs actions registered for the name, then notifies the dependent names. BatchBegin,
 * BatchCommit and BatchDiscard share the queue dictionary as both lock and store, and commit
 * raises each queued name once, ordered by its latest change. After Dispose, SetValue and
 * OnPropertyChanged do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using Xamarin.Forms;
namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    /// Used to notify clients that a property value has changed. Handles property change logic and implements basic disposable logic.
    /// </summary>
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The same name is passed when adding, removing and raising, so handlers added under it
        /// are the ones HandleEvent invokes.
        /// </summary>
        private const string PropertyChangedEventName = "PropertyChanged";

        private readonly WeakEventManager delegateWeakEventManager = new WeakEventManager();

        private bool isEnabled = true;

        protected NotifyPropertyChanged()
        {
            Log = LogManager.GetLogger(GetType());
        }
        /// <summary>
        /// Property for skipping property changed event.
        /// </summary>
        public bool SuppressNotification
        {
            set;
            get;
        } = false;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            #pragma warning disable CA1416
            add => this.delegateWeakEventManager.AddEventHandler(AsEventHandler(value), PropertyChangedEventName);
            remove => this.delegateWeakEventManager.RemoveEventHandler(AsEventHandler(value), PropertyChangedEventName);
            #pragma warning restore CA1416
        }

        /// <summary>
        /// Forms' manager takes EventHandler delegates; the same target and method keep the
        /// subscriber held weakly and let remove find it.
        /// </summary>
        private static EventHandler<PropertyChangedEventArgs> AsEventHandler(PropertyChangedEventHandler handler) =>
            (EventHandler<PropertyChangedEventArgs>)Delegate.CreateDelegate(typeof(EventHandler<PropertyChangedEventArgs>), handler.Target, handler.Method);

        /// <summary>
        /// Keyed by property name; each listed action runs on the main thread right after the event
        /// for that name, and a null list counts as empty.
        /// </summary>
        protected Dictionary<string, List<Action>> PropertyChangedFunctions { get; } = new();
        
        /// <summary>
        /// Maps a property name to other names that are notified after it; an entry naming the
        /// property itself is skipped.
        /// </summary>
        protected Dictionary<string, List<string>> PropertyChangedUpstreamDownStream { get; } = new();

        /// <summary>
        /// Identifies whether data-bound elements should be activated.
        /// </summary>
        public bool IsEnabled
        {
            get => this.isEnabled;
            set => this.SetValue(ref this.isEnabled, value);
        }

        /// <summary>
        /// Represents a bool value indicating whether this collection is currently being batched.
        /// </summary>
        public bool IsBatching
        {
            get;
            private set;
        }

        public bool IsDisposed
        {
            get;
            private set;
        }

        protected internal ILog Log { get; }

        /// <summary>
        /// Maps each name changed during batching to the sequence number of its latest change; the
        /// dictionary is also the lock for all batching state.
        /// </summary>
        private Dictionary<string, int> PropertyChangedEventQueue
        {
            get;
        } = new Dictionary<string, int>();

        /// <summary>
        /// Counter behind the sequence numbers, reset to zero whenever the queue is cleared.
        /// </summary>
        private int NumberOfPropertyChangedEvents
        {
            set;
            get;
        }
        /// <summary>
        /// Instructs the collection to stop raising <see cref="PropertyChanged"/> events until the EndBatching method is called.
        /// </summary>
        public virtual void BatchBegin()
        {
            // Setting the flag under the lock keeps it from interleaving with a commit or discard
            // on another thread.
            lock (this.PropertyChangedEventQueue)
                this.IsBatching = true;
        }

        /// <summary>
        /// Raises a single <see cref="PropertyChanged"/> event for each property that has been changed since the BeginBatching method is called.
        /// </summary>
        public virtual void BatchCommit()
        {
            lock (this.PropertyChangedEventQueue)
            {
                // Batching is turned off first, so the OnPropertyChanged calls made while draining
                // take the main-thread path instead of queuing again.
                this.IsBatching = false;
                this.RaiseEventsFromQueue();
            }
        }

        /// <summary>
        /// Cancels all queued updates from batching.
        /// </summary>
        public virtual void BatchDiscard()
        {
            lock (this.PropertyChangedEventQueue)
            {
                this.IsBatching = false;
                // Queued names are dropped without raising anything.
                this.ClearPropertyChangedEventQueue();
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual Task UpdateAsync(object data)
        {
            this.Log.Debug($"New data: {data}");
            return Task.CompletedTask;
        }

        /// <summary>
        /// The method that executes disposal logic. Can be overriden in derivative view models.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            this.Log.Trace($"++Object is already disposed {this.IsDisposed}");
            if (this.IsDisposed)
                return;
            // The flag is never reset, so a second Dispose only logs and returns.
            this.IsDisposed = true;
            this.Log.Trace($"--Object is already disposed {this.IsDisposed}");
        }

        protected bool SetValue<T>(
            ref T storage,
            T value,
            [CallerMemberName] string propertyName = null)
        {
            // A value equal to the stored one, or any set after disposal, returns false and leaves
            // storage and listeners untouched.
            if (Equals(storage, value) || this.IsDisposed)
                return false;
            this.Log.Trace($"++{propertyName} new \"{value}\" old \"{storage}\"");
            storage = value;
            // With notifications suppressed the value is still stored and true is returned, but no
            // event is raised or queued.
            if (!this.SuppressNotification)
                this.OnPropertyChanged(propertyName);
            this.Log.Trace($"--{propertyName} new \"{value}\" old \"{storage}\"");
            return true;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.SuppressNotification || this.IsDisposed)
                return;
            if (this.IsBatching)
            {
                this.QueuePropertyChangedEvent(propertyName);
            }
            else
            {
                // The delegate is posted and not awaited, so listeners run after this method has
                // already returned.
                DeviceEx.InvokeOnMainThreadAsync(() =>
                {
                    // The flags are checked again because they can change between posting and
                    // running on the main thread.
                    if (this.SuppressNotification || this.IsDisposed)
                        return;
                    this.delegateWeakEventManager.HandleEvent(this,
                    new PropertyChangedEventArgs(propertyName), 
                    #pragma warning disable CA1416
                    PropertyChangedEventName);
                    #pragma warning restore CA1416
                    if (this.PropertyChangedFunctions.TryGetValue(propertyName, out List<Action>functorContainer))
                    {
                        foreach (Action functor in functorContainer ?? new List<Action>())
                                functor();
                    }
                    
                    if (this.PropertyChangedUpstreamDownStream.TryGetValue(propertyName, out List<string> downStreamProperties))
                    {
                        // Each dependent name goes through OnPropertyChanged, so it is queued if
                        // batching has begun by then, or posted as its own main-thread call.
                        foreach (string downStreamProperty in downStreamProperties?.Where(d => d != propertyName) ?? new List<string>())
                        {
                            this.OnPropertyChanged(downStreamProperty);   
                        }   
                    }
                    
                }, false);
            }
        }

        private void QueuePropertyChangedEvent(string propertyName)
        {
            // Both branches assign the next sequence number, so a repeated name moves to the
            // latest position rather than keeping its first.
            lock (this.PropertyChangedEventQueue)
            {
                if (this.PropertyChangedEventQueue.ContainsKey(propertyName))
                {
                    // Example: changes to A, B, then A give B=2 and A=3, so a commit raises B
                    // before A.
                    int numberOfChangedEvents = this.NumberOfPropertyChangedEvents + 1;
                    this.NumberOfPropertyChangedEvents = numberOfChangedEvents;
                    this.PropertyChangedEventQueue[propertyName] = numberOfChangedEvents;
                }
                else
                {
                    int numberOfChangedEvents = this.NumberOfPropertyChangedEvents + 1;
                    this.NumberOfPropertyChangedEvents = numberOfChangedEvents;
                    this.PropertyChangedEventQueue.Add(propertyName, numberOfChangedEvents);
                }
            }
        }

        private void RaiseEventsFromQueue()
        {
            lock (this.PropertyChangedEventQueue)
            {
                if (this.PropertyChangedEventQueue.Any())
                {
                    // Entries are copied to a list so they can be sorted by sequence number,
                    // raising names in order of their latest change.
                    List<KeyValuePair<string, int>> list = this.PropertyChangedEventQueue.ToList();
                    list.Sort((pair1, pair2) => pair1.Value.CompareTo(pair2.Value));
                    foreach (KeyValuePair<string, int> keyValuePair in list)
                        this.OnPropertyChanged(keyValuePair.Key);
                }
                // Cleared even when empty so the counter starts again from zero for the next
                // batch.
                this.ClearPropertyChangedEventQueue();
            }
        }

        private void ClearPropertyChangedEventQueue()
        {
            // Called from BatchDiscard and RaiseEventsFromQueue while they already hold this lock;
            // the lock statement is reentrant on the same thread.
            lock (this.PropertyChangedEventQueue)
            {
                this.PropertyChangedEventQueue.Clear();
                this.NumberOfPropertyChangedEvents = 0;
            }
        }
    }
}
