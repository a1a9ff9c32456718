/*
 * A dictionary from reference-type keys to elements that adds an async add, an async save, and
 * JSON text for one element of any subtype.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	public interface IJsonCollection<TElement, TKey> : IDictionary<TKey, TElement>
		where TElement : class
		where TKey : class
	{
		Task AddAsync<T>(T element) where T : TElement;

		Task SaveAsync();

		string GetJson<T>(T status) where T : TElement;
	}
}
