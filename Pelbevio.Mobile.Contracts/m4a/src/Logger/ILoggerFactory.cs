using System;

namespace Pelbevio.Mobile.Contracts.Logger
{
    /// <summary>
    /// Makes the platform logger of a declaring type.
    /// </summary>
    public interface ILoggerFactory
    {
        ILogger CreateLogger(Type type);
    }
}
