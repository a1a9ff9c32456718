/*
 * Lists touch event kinds, including inverted counterparts of press, move, release and cancel.
 */
namespace Pelbevio.InTouch.XForms.Utils.Effects.Touch
{
    public enum TouchActionType
    {
        None,
        Entered,
        Pressed,
        Moved,
        Released,
        Exited,
        Cancelled,
        InvertPressed,
        InvertReleased,
        InvertMoved,
        InvertCancelled,
    }
}
