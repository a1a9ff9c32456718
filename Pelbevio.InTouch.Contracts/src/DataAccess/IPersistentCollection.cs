/*
 * A disposable producer-consumer collection that creates elements from optional coordinates and
 * adds and saves them asynchronously.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	public interface IPersistentCollection<TElement> : IProducerConsumerCollection<TElement>, IDisposable
		where TElement : class
	{
		TElement Create((decimal Latitude, decimal Longitude)? gps);

		Task AddAsync( TElement element );

		Task SaveAsync();
	}
}
