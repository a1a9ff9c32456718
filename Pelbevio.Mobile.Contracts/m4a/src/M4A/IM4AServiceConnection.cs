using System;

namespace Pelbevio.Mobile.Contracts.M4A
{
    /// <summary>
    /// Told when a service bound through IM4AServiceProvider connects or goes away.
    /// </summary>
    public interface IM4AServiceConnection
    {
        void OnServiceConnect(Type serviceType, object service);

        void OnServiceDisconnect(Type serviceType, object service);
    }
}
