/*
 * Helpers that either run work inline or hand it to another thread, depending on whether the
 * calling thread has a SynchronizationContext, plus disposal helpers that swallow errors. Every
 * Invoke* overload uses CheckMainThread as its test and passes false, so it gets a bool back
 * instead of an exception. The background overloads move work off a thread that has a context via
 * Task.Run and run it inline on any other thread. The main-thread overloads run inline only when
 * same is true and a context is present; otherwise they defer to Device.InvokeOnMainThreadAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils.Extensions
{
    public static class DeviceEx
    {
        public static bool CheckMainThread(bool throwException = true)
        {
            // A thread counts as the main thread here only when it has a SynchronizationContext.
            // If it has none, the default throwException of true raises InvalidOperationException;
            // with false the method returns false.
            if (SynchronizationContext.Current == null)
            {
                if (throwException)
                {
                    throw new InvalidOperationException("Operation allowed in main thread only");
                }

                return false;
            }

            return true;
        }

        public static Task InvokeInBackgroundAsync(Action action)
        {
            if (CheckMainThread(false))
            {
                return Task.Run(action);
            }
            else
            {
                // This runs synchronously on the calling thread, so an exception is thrown from
                // this call itself rather than stored in the returned task.
                action.Invoke();
                return Task.CompletedTask;
            }
        }

        public static Task InvokeInBackgroundAsync(Func<Task> function)
        {
            if (CheckMainThread(false))
            {
                return Task.Run(function);
            }
            else
            {
                return function.Invoke();
            }
        }

        public static Task<T> InvokeInBackgroundAsync<T>(Func<Task<T>> function)
        {
            if (CheckMainThread(false))
            {
                return Task.Run(function);
            }
            else
            {
                return function.Invoke();
            }
        }

        public static Task<T> InvokeInBackgroundAsync<T>(Func<T> function)
        {
            if (CheckMainThread(false))
            {
                return Task.Run(function);
            }
            else
            {
                // The value is computed before returning, so the returned task is already
                // complete.
                return Task.FromResult(function.Invoke());
            }
        }

        public static Task InvokeOnMainThreadAsync(Action action, bool same = false)
        {
            // Inline execution needs both same and a context. With same false the work is always
            // queued through Device.InvokeOnMainThreadAsync, even when the caller is already on
            // the main thread.
            if (same && CheckMainThread(false))
            {
                action.Invoke();
                return Task.CompletedTask;
            }
            else
            {
                return Device.InvokeOnMainThreadAsync(action);
            }
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> function, bool same = false)
        {
            if (same && CheckMainThread(false))
            {
                return Task.FromResult(function.Invoke());
            }
            else
            {
                return Device.InvokeOnMainThreadAsync(function);
            }
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> function, bool same = false)
        {
            if (same && CheckMainThread(false))
            {
                return function.Invoke();
            }
            else
            {
                return Device.InvokeOnMainThreadAsync(function);
            }
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> function, bool same = false)
        {
            if (same && CheckMainThread(false))
            {
                return function.Invoke();
            }
            else
            {
                return Device.InvokeOnMainThreadAsync(function);
            }
        }

        public static void DisposeSafely(this IEnumerable<IDisposable>? disposables)
        {
            // A null sequence is treated as empty. Each element goes through the single-item
            // overload, so one failing Dispose does not stop the rest.
            foreach (var disposable in disposables ?? new List<IDisposable>())
            {
                DisposeSafely(disposable);
            }
        }

        public static void DisposeSafely(this IDisposable? disposable)
        {
            // A null argument does nothing, and any exception thrown by Dispose is discarded.
            try
            {
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            catch
            {
                // IGNORED
            }
        }
    }
}
