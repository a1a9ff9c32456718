using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.DataAccess.Processes
{
    /// <summary>
    /// The GPS collector as a started task; it has no members of its own.
    /// </summary>
    internal interface IGpsCollector : IStartableTask
    {
    }
}
