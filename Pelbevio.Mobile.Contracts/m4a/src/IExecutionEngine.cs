using System;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// The background engine of the M4A service: Boot prepares it with the start arguments, Run starts the
    /// work, Halt stops it; a failed boot may surface as ExecutionEngineBootException.
    /// </summary>
    public interface IExecutionEngine : IDisposable
    {
        void Boot(string[] args);

        void Run();

        void Halt();
    }
}
