/*
 * Initialization step that exposes an Order value alongside its Init method.
 */
namespace Pelbevio.Mobile.Contracts
{
    public interface IAppInitializer
    {
        int Order { get; }

        void Init();
    }
}
