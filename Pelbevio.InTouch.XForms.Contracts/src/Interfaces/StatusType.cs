/*
 * Status categories; Unknown comes first and so is the enum's default value.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public enum StatusType
    {
        Unknown,
        NoStatus,
        Positive,
        Negative,
        Possible,
        Processing,
        NotDeliverable,
    }
}
