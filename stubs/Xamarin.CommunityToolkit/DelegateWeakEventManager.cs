// Stand-in for Xamarin.CommunityToolkit (not served here): its weak event manager, which holds the
// subscribers of an event weakly so that subscribing does not keep them alive.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.CommunityToolkit.Helpers
{
    public class DelegateWeakEventManager
    {
        private readonly Dictionary<string, List<(WeakReference Target, MethodInfo Method)>> subscriptions = new Dictionary<string, List<(WeakReference, MethodInfo)>>();

        /// <summary>
        /// This stub makes no argument checks: a null handler fails with NullReferenceException on
        /// handler.Target, and an empty name becomes a key. The toolkit throws
        /// ArgumentNullException for either.
        /// </summary>
        public void AddEventHandler(Delegate handler, [CallerMemberName] string eventName = "")
        {
            lock (this.subscriptions)
            {
                if (!this.subscriptions.TryGetValue(eventName, out var list))
                {
                    this.subscriptions[eventName] = list = new List<(WeakReference, MethodInfo)>();
                }

                list.Add((handler.Target == null ? null : new WeakReference(handler.Target), handler.Method));
            }
        }

        public void RemoveEventHandler(Delegate handler, [CallerMemberName] string eventName = "")
        {
            lock (this.subscriptions)
            {
                if (this.subscriptions.TryGetValue(eventName, out var list))
                {
                    var index = list.FindIndex(s => s.Method == handler.Method && (s.Target?.Target ?? null) == handler.Target);
                    if (index >= 0)
                    {
                        list.RemoveAt(index);
                    }
                }
            }
        }

        public void HandleEvent(object sender, object eventArgs, string eventName)
        {
            var calls = new List<(object Target, MethodInfo Method)>();
            lock (this.subscriptions)
            {
                if (this.subscriptions.TryGetValue(eventName, out var list))
                {
                    // Subscribers that were collected are dropped.
                    list.RemoveAll(s => s.Target != null && !s.Target.IsAlive);
                    list.ForEach(s => calls.Add((s.Target?.Target, s.Method)));
                }
            }

            foreach (var (target, method) in calls)
            {
                method.Invoke(target, new[] { sender, eventArgs });
            }
        }
    }
}
