using System;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// Indicates that an error occured while booting the execution engine.
    /// </summary>
    public class ExecutionEngineBootException : Exception
    {
        /// <inheritdoc />
        public ExecutionEngineBootException(string message)
            : base(message)
        {
        }

        /// <inheritdoc />
        public ExecutionEngineBootException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
