namespace Pelbevio.Mobile.Contracts.M4A
{
    /// <summary>
    /// Binds a presenter to a service of the background service's container; the service arrives through
    /// the connection once it is there.
    /// </summary>
    public interface IM4AServiceProvider
    {
        void BindService<T>(IM4AServiceConnection connection) where T : class;

        void UnbindService<T>(T service, IM4AServiceConnection connection) where T : class;
    }
}
