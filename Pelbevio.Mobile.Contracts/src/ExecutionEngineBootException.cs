/*
 * Sealed exception that carries either a message alone or a message plus a wrapped cause, which
 * the second constructor passes on as InnerException.
 */
using System;

namespace Pelbevio.Mobile.Contracts
{
    public sealed class ExecutionEngineBootException : Exception
    {
        public ExecutionEngineBootException(string message)
            : base(message)
        {
        }

        public ExecutionEngineBootException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
