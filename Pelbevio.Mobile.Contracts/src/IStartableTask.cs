/*
 * Service with an Order value, an asynchronous start and a synchronous Halt.
 */
using System.Threading.Tasks;

namespace Pelbevio.Mobile.Contracts
{
    public interface IStartableTask
    {
        int Order { get; }

        Task StartAsync();

        void Halt();
    }
}
