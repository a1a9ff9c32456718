/*
 * In and Out are aliases that share the values of Enter and Exit.
 */
namespace Pelbevio.Mobile.Contracts
{
    public enum GeofenceType
    {
        Enter,
        Exit,
        In = Enter,
        Out = Exit,
    }
}
