/*
 * Runs logon as a startable task: callers read LoginResult and LoginState and hear of changes
 * through LoginStateChanged, while NeedsNavigation judges a transition from its old and new state.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.Contracts.Business
{
	public interface ILogOnProcess : IStartableTask
	{
		event System.EventHandler LoginStateChanged;

		LogOnResult LoginResult { get; }

		LoginState LoginState { get; }

		Task LoginAsync( bool isThisRetry, bool forceLoginIn, CancellationToken token );

		Task LogOutAsync( LogOutType logOutType, CancellationToken token );

		Task CompanyVerificationAsync( CancellationToken token );

		/// <summary>
		/// Unlike the other operations, it takes the credentials as arguments and no cancellation
		/// token.
		/// </summary>
		Task RemoteLoginAsync( int company, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin );

        bool NeedsNavigation(LoginState oldValue, LoginState newValue);
    }
}
