/*
 * Stores taken and given integer counts per loading unit, read and written separately, with
 * SaveAsync to persist them.
 */
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	public interface ILoadingUnitsStorage
	{
		void SetLoadingUnitTaken( ILoadingUnit loadingUnit, int taken );

		void SetLoadingUnitGiven( ILoadingUnit loadingUnit, int given );

		int GetLoadingUnitTaken( ILoadingUnit loadingUnit );

		int GetLoadingUnitGiven( ILoadingUnit loadingUnit );

		Task SaveAsync();
	}
}
