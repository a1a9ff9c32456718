using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    /// <summary>
    /// Counts of loading units taken and given are stored per unit. Call Save to persist them.
    /// </summary>
    public interface ILoadingUnitsStorage
    {
        void SetLoadingUnitTaken(ILoadingUnit loadingUnit, int taken);

        void SetLoadingUnitGiven(ILoadingUnit loadingUnit, int given);

        int GetLoadingUnitTaken(ILoadingUnit loadingUnit);

        int GetLoadingUnitGiven(ILoadingUnit loadingUnit);

        void Save();

        /// <summary>
        /// Serializes the loading unit exchange.
        /// </summary>
        /// <param name="station">The station.</param>
        /// <returns>The serialized loading units in xml format.</returns>
        string SerializeLoadingUnitExchange(IStation station);
    }
}
