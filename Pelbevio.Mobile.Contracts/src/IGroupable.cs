/*
 * Anything that exposes a Name string, used for grouping.
 */
namespace Pelbevio.Mobile.Contracts
{
    public interface IGroupable
    {
        string Name { get; }
    }
}
