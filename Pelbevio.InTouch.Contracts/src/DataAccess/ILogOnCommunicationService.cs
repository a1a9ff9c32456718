/*
 * LogOnAsync and VerifyCompanyAsync return plain Tasks, and their outcome arrives through
 * LogOnFinished and VerifyCompanyFinished; a handler attached after an event fires does not see
 * it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	internal interface ILogOnCommunicationService
	{
		event EventHandler<LogOnFinishedEventArgs> LogOnFinished;
		event EventHandler<LogOnFinishedEventArgs> VerifyCompanyFinished;

		Task LogOnAsync(InTouchLoginDto login, CancellationToken token);

		Task VerifyCompanyAsync(int company, int companyPin, CancellationToken token);

		Task LogOutAsync(string sessionId, CancellationToken token);

		void SetWebServiceUrl( string url );

		Task<bool> LoggedInAsync(string session, CancellationToken token);
	}
}
