/*
 * A byte array paired with a separate Count, which need not match the array's length.
 */
namespace Pelbevio.Mobile.Contracts
{
    public interface IDataBuffer
    {
        byte[] Buffer { get; }

        int Count { get; }
    }
}
