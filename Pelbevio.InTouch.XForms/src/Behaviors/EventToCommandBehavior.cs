/*
 * Forwards a view's event, found by name through reflection, to a bindable command. Attaching
 * copies the view's binding context and follows later changes to it. It then looks up the event
 * and hooks a delegate built from OnEvent for the event's handler type. Detaching undoes both.
 * EventName must be set before the behavior is attached.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Behaviors
{
    /// <summary>
    /// Runs <see cref="Command"/> when the attached view raises the event named
    /// <see cref="EventName"/>; the parameter is <see cref="CommandParameter"/> or, without one, the
    /// event's arguments. Bindings resolve against the view's binding context.
    /// </summary>
    public sealed class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        /// <summary>
        /// OnEvent takes (object, EventArgs), so the delegate can be bound to any handler type
        /// whose arguments derive from EventArgs.
        /// </summary>
        private static readonly MethodInfo onEventMethod = typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);

        private View associatedObject;
        private EventInfo eventInfo;
        private Delegate handler;

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            this.associatedObject = bindable;
            // The behavior does not get the view's binding context by itself; copying it lets
            // Command and CommandParameter bindings resolve.
            this.BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += this.OnViewBindingContextChanged;

            // An unknown event name fails at attach time with the event and view type in the
            // message.
            this.eventInfo = bindable.GetType().GetRuntimeEvent(this.EventName) ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: no event '{this.EventName}' on {bindable.GetType().Name}.");
            this.handler = onEventMethod.CreateDelegate(this.eventInfo.EventHandlerType, this);
            this.eventInfo.AddEventHandler(bindable, this.handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // If attaching failed before the event was found, there is no handler to remove.
            this.eventInfo?.RemoveEventHandler(bindable, this.handler);
            bindable.BindingContextChanged -= this.OnViewBindingContextChanged;
            this.associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            this.BindingContext = this.associatedObject?.BindingContext;
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            // Without a parameter set, the command receives the event's own arguments.
            var parameter = this.CommandParameter ?? eventArgs;
            // A missing command, or one that refuses the parameter, leaves the event unhandled.
            if (this.Command?.CanExecute(parameter) == true)
            {
                this.Command.Execute(parameter);
            }
        }
    }
}
