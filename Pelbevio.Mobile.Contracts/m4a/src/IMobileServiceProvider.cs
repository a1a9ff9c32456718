using System;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// Hands out the app's services by type (the service's container); null when none is registered.
    /// </summary>
    public interface IMobileServiceProvider
    {
        object GetService(Type serviceType);
    }
}
