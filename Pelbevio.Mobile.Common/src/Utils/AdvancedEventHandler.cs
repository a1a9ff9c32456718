using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.Mobile.Common.Utils
{
    /// <summary>
    /// Raises events without waiting for the subscribers: each subscriber runs on its own, on the
    /// thread pool or on the given context, and an exception it throws is logged and goes no
    /// further, so it neither reaches the raiser nor stops the other subscribers.
    /// </summary>
    public static class AdvancedEventHandler
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AdvancedEventHandler));

        public static void PostEvent(this EventHandler handler, object sender, EventArgs e)
        {
            Post(null, handler, subscriber => ((EventHandler)subscriber)(sender, e));
        }

        public static void PostEvent<T>(this EventHandler<T> handler, object sender, T e)
        {
            Post(null, handler, subscriber => ((EventHandler<T>)subscriber)(sender, e));
        }

        public static void PostEvent(this PropertyChangedEventHandler handler, object sender, PropertyChangedEventArgs e)
        {
            Post(null, handler, subscriber => ((PropertyChangedEventHandler)subscriber)(sender, e));
        }

        /// <summary>
        /// Runs the subscribers on the context; with no context, on the thread pool.
        /// </summary>
        public static void PostEvent<T>(this SynchronizationContext context, EventHandler<T> handler, object sender, T e)
        {
            Post(context, handler, subscriber => ((EventHandler<T>)subscriber)(sender, e));
        }

        private static void Post(SynchronizationContext context, Delegate handler, Action<Delegate> invoke)
        {
            if (handler == null)
            {
                return;
            }

            foreach (var subscriber in handler.GetInvocationList())
            {
                void Run(object state)
                {
                    try
                    {
                        invoke(subscriber);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Event subscriber " + subscriber.Method.DeclaringType + "." + subscriber.Method.Name + " failed", ex);
                    }
                }

                if (context != null)
                {
                    context.Post(Run, null);
                }
                else
                {
                    Task.Run(() => Run(null));
                }
            }
        }
    }
}
