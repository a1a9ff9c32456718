/*
 * Company log-on step that is initialized, reports whether user interaction is needed, and raises
 * Finished.
 */
namespace Pelbevio.InTouch.Contracts.Business
{
    using System;

    public interface ICompanyLogOnProcess
    {
        event EventHandler Finished;
        
        bool IsInteractionNeeded();

        void Initialize();
    }
}
