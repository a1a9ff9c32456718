/*
 * Five stages, with None as zero, the enum default.
 */
namespace Pelbevio.InTouch.Contracts
{
    public enum WeightReturnUnloading
    {
        None,
        Arrival,
        UnloadStart,
        UnloadEnd,
        Departure,
    }
}
