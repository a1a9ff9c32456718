/*
 * Pairs a settable service URL with a read-only service instance.
 */
using Pelbevio.InTouch.InTouchService.Contracts;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	internal interface IMobileServiceFactory
	{
		string WebServiceUrl { get; set; }

		IMobileService WebService { get; }
	}
}
