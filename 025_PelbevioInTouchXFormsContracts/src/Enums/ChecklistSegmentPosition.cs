namespace Pelbevio.InTouch.XForms.Contracts.Enums
{
    public enum ChecklistSegmentPosition
    {
        Null,
        Start,
        End,
        First,
        Next,
        NonConfigurable,
        Left,
        Right,
        Undefined,
    }
}
