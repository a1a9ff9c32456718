using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.Presentation.IoC
{
    /// <summary>
    /// The logs of the app's LogManager for classes that take their logging as a dependency (the WCF client's factory).
    /// </summary>
    internal class LoggerProvider : ILoggerProvider
    {
        public ILog GetLogger<T>() => LogManager.GetLogger(typeof(T));
    }
}
