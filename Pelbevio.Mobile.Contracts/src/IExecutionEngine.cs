/*
 * Work that RunAsync starts asynchronously and Halt stops synchronously.
 */
using System.Threading.Tasks;

namespace Pelbevio.Mobile.Contracts
{
    public interface IExecutionEngine
    {
        Task RunAsync();

        void Halt();
    }
}
