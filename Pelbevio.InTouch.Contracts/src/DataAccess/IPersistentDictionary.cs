/*
 * A dictionary with Create and SaveAsync; AddElem takes only the element, so the caller supplies
 * no key.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	public interface IPersistentDictionary<TElement, TKey> : IDictionary<TKey, TElement>
		where TElement : class
	{
		TElement Create();

		Task SaveAsync();

		void AddElem(TElement elem);
	}
}
