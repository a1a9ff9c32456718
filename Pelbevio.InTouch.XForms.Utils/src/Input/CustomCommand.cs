/*
 * Implements a command that wraps either a synchronous action or a task-returning delegate and
 * rejects re-entry while it runs. The constructor overloads all end in one of two constructors
 * that store executeAction or executeTask, plus an optional predicate. CanExecute evaluates the
 * predicate and caches the result; Execute reads only that cache and IsBusy, then runs the
 * delegate. After the delegate finishes, IsBusy stays set for Timeout milliseconds, then it is
 * cleared and CanExecuteChanged is raised. The generic subclass casts the parameter to T and
 * checks its type before the predicate runs.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils.Input
{
    public class CustomCommand : ICustomCommand
    {
        /// <summary>
        /// Milliseconds that IsBusy stays set after the delegate finishes, so a second Execute 50
        /// ms after a quick action returns is ignored.
        /// </summary>
        public const int Timeout = 100;

        private readonly Action<object>? executeAction;
        private readonly Func<object, Task>? executeTask;
        private readonly Func<object, bool>? canExecuteFunction;
        /// <summary>
        /// Holds CanExecuteChanged subscribers weakly, keyed by the event name string, so add,
        /// remove and raise must all use the same name.
        /// </summary>
        private readonly WeakEventManager weakEventManager = new WeakEventManager();

        /// <summary>
        /// Result of the last CanExecute call, which Execute uses instead of re-running the
        /// predicate; it starts true, so Execute works before CanExecute is ever called.
        /// </summary>
        private bool canExecuteValue = true;

        public CustomCommand(Action<object> executeAction)
        {
            this.executeAction = executeAction ?? throw new ArgumentNullException(nameof(executeAction));
        }

        /// <summary>
        /// The wrapping lambda is never null, so the chained constructor cannot detect a null
        /// argument; this check runs after it.
        /// </summary>
        public CustomCommand(Action executeAction)
            : this(o => executeAction())
        {
            if (executeAction == null)
            {
                throw new ArgumentNullException(nameof(executeAction));
            }
        }

        public CustomCommand(Action<object> executeAction, Func<object, bool> canExecuteFunction)
            : this(executeAction)
        {
            this.canExecuteFunction = canExecuteFunction ?? throw new ArgumentNullException(nameof(canExecuteFunction));
        }

        public CustomCommand(Action executeAction, Func<bool> canExecuteFunction)
            : this(o => executeAction(), o => canExecuteFunction())
        {
            if (executeAction == null)
            {
                throw new ArgumentNullException(nameof(executeAction));
            }

            if (canExecuteFunction == null)
            {
                throw new ArgumentNullException(nameof(canExecuteFunction));
            }
        }

        public CustomCommand(Func<object, Task> executeTask)
        {
            this.executeTask = executeTask ?? throw new ArgumentNullException(nameof(executeTask));
        }

        public CustomCommand(Func<object, Task> executeTask, Func<object, bool> canExecuteFunction)
            : this(executeTask)
        {
            this.canExecuteFunction = canExecuteFunction ?? throw new ArgumentNullException(nameof(canExecuteFunction));
        }

        public CustomCommand(Func<object, Task> executeTask, Func<bool> canExecuteFunction)
            : this(executeTask, o => canExecuteFunction())
        {
            if (executeTask == null)
            {
                throw new ArgumentNullException(nameof(executeTask));
            }

            if (canExecuteFunction == null)
            {
                throw new ArgumentNullException(nameof(canExecuteFunction));
            }
        }

        /// <summary>
        /// The lambda returns a Task, so C# overload resolution picks the Func&lt;object, Task&gt;
        /// constructor and the command stays busy until that task completes.
        /// </summary>
        public CustomCommand(Func<Task> executeTask)
            : this(o => executeTask())
        {
            if (executeTask == null)
            {
                throw new ArgumentNullException(nameof(executeTask));
            }
        }

        public CustomCommand(Func<Task> executeTask, Func<object, bool> canExecuteFunction)
            : this(o => executeTask(), canExecuteFunction)
        {
            if (executeTask == null)
            {
                throw new ArgumentNullException(nameof(executeTask));
            }

            if (canExecuteFunction == null)
            {
                throw new ArgumentNullException(nameof(canExecuteFunction));
            }
        }

        public CustomCommand(Func<Task> executeTask, Func<bool> canExecuteFunction)
            : this(executeTask, o => canExecuteFunction())
        {
            if (executeTask == null)
            {
                throw new ArgumentNullException(nameof(executeTask));
            }

            if (canExecuteFunction == null)
            {
                throw new ArgumentNullException(nameof(canExecuteFunction));
            }
        }

        /// <summary>Occurs when changes occur that affect whether or not the command should execute.</summary>
        public event EventHandler CanExecuteChanged
        {
            add => this.weakEventManager.AddEventHandler(value, "CanExecuteChanged");
            remove => this.weakEventManager.RemoveEventHandler(value, "CanExecuteChanged");
        }

        public bool IsBusy { get; private set; }

        /// <summary>Defines the method that determines whether the command can execute in its current state.</summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns>true if this command can be executed; otherwise, false.</returns>
        public bool CanExecute(object? parameter)
        {
            // Reset first, so the cached value is true when no predicate is set.
            this.canExecuteValue = true;

            if (this.canExecuteFunction != null)
            {
                this.canExecuteValue = this.canExecuteFunction(parameter!);
            }

            // A busy command reports false even when the predicate allows it.
            return this.canExecuteValue && !IsBusy;
        }

        /// <summary>Defines the method to be called when the command is invoked.</summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null.</param>
        public void Execute(object? parameter)
        {
            if (this.canExecuteValue && !IsBusy)
            {
                // Set before running, so a re-entrant Execute from inside the delegate is
                // rejected.
                IsBusy = true;
                if (this.executeAction != null)
                {
                    ExecuteAction(parameter);
                }
                else if (this.executeTask != null)
                {
                    // ExecuteTask is async void, so Execute returns at the task's first incomplete
                    // await while IsBusy remains true.
                    ExecuteTask(parameter);
                }
            }
        }

        public void ChangeCanExecute()
        {
            // Suppressed while busy; RaiseTimeout calls this again after clearing IsBusy, so
            // listeners re-query once the command is free.
            if (!IsBusy)
            {
                this.weakEventManager.HandleEvent(this, EventArgs.Empty, "CanExecuteChanged");
            }
        }

        private void ExecuteAction(object? parameter)
        {
            try
            {
                this.executeAction?.Invoke(parameter!);
            }
            finally
            {
                // In finally, so IsBusy is released even when the action throws.
                RaiseTimeout();
            }
        }

        private async void ExecuteTask(object? parameter)
        {
            try
            {
                if (this.executeTask != null)
                {
                    await this.executeTask(parameter!);
                }
            }
            finally
            {
                RaiseTimeout();
            }
        }

        private async void RaiseTimeout()
        {
            // The continuation runs after the Timeout delay, and the notification is handed to
            // DeviceEx.InvokeOnMainThreadAsync rather than raised directly from it.
            await Task.Delay(Timeout).ContinueWith((t) =>
            {
                // Cleared before ChangeCanExecute is queued, because that method does nothing
                // while IsBusy is true.
                IsBusy = false;
                DeviceEx.InvokeOnMainThreadAsync(new Action(ChangeCanExecute), false);
            });
        }
    }

    public sealed class CustomCommand<T> : CustomCommand, ICustomCommand<T>
    {
        public CustomCommand(Action<T> execute)
            : base(o => execute((T)o))
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
        }

        /// <summary>
        /// IsValidParameter is checked first, so a parameter of the wrong type makes CanExecute
        /// return false instead of the (T) cast throwing.
        /// </summary>
        public CustomCommand(Action<T> execute, Func<T, bool> canExecute)
            : base(o => execute((T)o), o => IsValidParameter(o) && canExecute((T)o))
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            if (canExecute == null)
            {
                throw new ArgumentNullException(nameof(canExecute));
            }
        }

        public CustomCommand(Func<T, Task> executeParameterTask)
            : base(o => executeParameterTask((T)o))
        {
            if (executeParameterTask == null)
            {
                throw new ArgumentNullException(nameof(executeParameterTask));
            }
        }

        public CustomCommand(Func<T, Task> executeParameterTask, Func<T, bool> canExecuteFunction)
            : base(o => executeParameterTask((T)o), o => IsValidParameter(o) && canExecuteFunction((T)o))
        {
            if (executeParameterTask == null)
            {
                throw new ArgumentNullException(nameof(executeParameterTask));
            }
        }

        /// <summary>
        /// Decides whether o fits T: a non-null value must be a T, and null passes only for
        /// reference types and Nullable&lt;&gt;. For T = int, null gives false; for int? or string,
        /// null gives true.
        /// </summary>
        private static bool IsValidParameter(object? o)
        {
            if (o != null)
            {
                return o is T;
            }

            var argumentType = typeof(T);

            // will return false if this is an obj that can't be null
            return Nullable.GetUnderlyingType(argumentType) != null
                   || !typeof(T).GetTypeInfo().IsValueType;
        }
    }
}
