/*
 * Callbacks for the application's start, sleep and resume transitions.
 */
namespace Pelbevio.Mobile.Contracts
{
    public interface IAppStateAwareTask
    {
        void OnStart();

        void OnSleep();

        void OnResume();
    }
}
