using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils.Effects.Touch
{
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);

    /// <summary>
    /// A touch of the element (location in its units) by a finger, stylus, eraser or mouse.
    /// </summary>
    public class TouchActionEventArgs : EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact, ToolTypes toolType = ToolTypes.Finger)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
            ToolType = toolType;
        }

        public long Id { get; }

        public TouchActionType Type { get; }

        public Point Location { get; }

        public bool IsInContact { get; }

        public ToolTypes ToolType { get; }
    }

    /// <summary>
    /// Reports the touches of an element; the platform effect "Pelbevio.TouchEffect" calls
    /// OnTouchAction. Setting the attached Command (or CaptureBackgroundEvents) on a view adds the
    /// effect, and a press then runs the command.
    /// </summary>
    public class TouchEffect : RoutingEffect
    {
        public const string EffectId = "Pelbevio.TouchEffect";

        public static readonly BindableProperty CaptureBackgroundEventsProperty = BindableProperty.CreateAttached("CaptureBackgroundEvents", typeof(bool), typeof(TouchEffect), false, propertyChanged: (b, o, n) => Attach(b));

        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null, propertyChanged: (b, o, n) => Attach(b));

        public TouchEffect()
            : base(EffectId)
        {
        }

        public event TouchActionEventHandler TouchAction;

        /// <summary>
        /// Whether the element keeps the touch when it leaves it.
        /// </summary>
        public bool Capture { get; set; }

        public static bool GetCaptureBackgroundEvents(BindableObject view) => (bool)view.GetValue(CaptureBackgroundEventsProperty);

        public static void SetCaptureBackgroundEvents(BindableObject view, bool value) => view.SetValue(CaptureBackgroundEventsProperty, value);

        public static ICommand GetCommand(BindableObject view) => (ICommand)view.GetValue(CommandProperty);

        public static void SetCommand(BindableObject view, ICommand value) => view.SetValue(CommandProperty, value);

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);

            var command = element == null ? null : GetCommand(element);
            if (args.Type == TouchActionType.Pressed && command?.CanExecute(args) == true)
            {
                command.Execute(args);
            }
        }

        private static void Attach(BindableObject bindable)
        {
            if (bindable is Element element && !element.Effects.OfType<TouchEffect>().Any())
            {
                element.Effects.Add(new TouchEffect { Capture = GetCaptureBackgroundEvents(element) });
            }
        }
    }
}
