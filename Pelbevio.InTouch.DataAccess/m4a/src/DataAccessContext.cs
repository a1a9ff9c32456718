/*
 * Holds the session id as a settable property behind IDataAccessContext.
 */
using Pelbevio.InTouch.Contracts.DataAccess;

namespace Pelbevio.InTouch.DataAccess
{
	internal class DataAccessContext : IDataAccessContext
	{
		public string SessionId { get; set; }
	}
}
