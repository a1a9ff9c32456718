using System;

namespace Pelbevio.Mobile.Contracts.M4A
{
    /// <summary>
    /// A presenter made by its interaction, disposed with it.
    /// </summary>
    public interface IM4APresenter : IDisposable
    {
    }
}
