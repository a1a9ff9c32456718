namespace Pelbevio.InTouch.XForms.Contracts.Enums
{
    public enum ChecklistSegmentPosition
    {
        Null,
        Start,
        End,
        // The view model sets Start (left column), End (right column) and NonConfigurable (whole width); the checklist
        // view reads First/Next (open a segment group) and Null (close it), the segment group Left/Right.
        First = Start,
        Next = End,
        NonConfigurable = Null,
        Left = Start,
        Right = End,
        Undefined,
    }
}
