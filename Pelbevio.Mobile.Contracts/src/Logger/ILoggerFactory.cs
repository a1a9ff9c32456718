/*
 * Creates a logger for each type and holds a threshold level and a maximum file size.
 */
using System;

namespace Pelbevio.Mobile.Contracts.Logger
{
    public interface ILoggerFactory
    {
        Level Threshold { get; set; }

        int MaxFileSize { get; set; }

        ILogger CreateLogger(Type type);
    }
}
