/*
 * Toolbar slots; Primary and Secondary are aliases of Left and Right, so each pair compares equal.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Enums
{
    public enum ToolbarItemPosition
    {
        Default,
        Left,
        Middle,
        Right,
        Primary = Left,
        Secondary = Right,
    }
}
