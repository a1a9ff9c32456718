/*
 * Lists the values IChecklistViewModel.CurrentState can hold: Initial, User and Confirmed.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Enums
{
    public enum ChecklistState
    {
        Initial,
        User,
        Confirmed,
    }
}
