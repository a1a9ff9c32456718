/*
 * Stores two counts for each loading unit, taken and given, as integers in the inherited key/value
 * store under keys built from the unit's Id. It can also turn a station's units and their counts
 * into JSON. Counts that were never stored default to the unit's Number.
 */
namespace Pelbevio.InTouch.DataStorage
{
    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.InTouch.Contracts.ObjectModel;
    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
    using System;
    using System.Linq;

    /// <summary>
    /// Offline storage specifc fot loading units.
    /// </summary>
#pragma warning disable SA1649 // File name must match first type name
    internal class LoadingUnitsStorage : InTouchStorage, ILoadingUnitsStorage
#pragma warning restore SA1649 // File name must match first type name
    {
        /// <summary>
        /// Format of key if loading unit taken.
        /// </summary>
        private const string TakenKeyFormat = "{0}_Taken";

        /// <summary>
        /// Format of key if loading unit given.
        /// </summary>
        private const string GivenKeyFormat = "{0}_Given";

        public LoadingUnitsStorage(string path, string personalFolder, IPersistentDictionary<IFileEx, Guid> fileSet)
            : base(path, personalFolder, fileSet)
        {
        }

        /// <inheritdoc cref="ILoadingUnitsStorage.SetLoadingUnitTaken"/>
        public void SetLoadingUnitTaken(ILoadingUnit loadingUnit, int taken)
        {
            // For Id 7 the key is "7_Taken", and the given count uses "7_Given", so both counts
            // for one unit live side by side.
            var takenKey = string.Format(TakenKeyFormat, loadingUnit.Id);
            this.PutInt(takenKey, taken);
        }

        /// <inheritdoc cref="ILoadingUnitsStorage.SetLoadingUnitGiven"/>
        public void SetLoadingUnitGiven(ILoadingUnit loadingUnit, int given)
        {
            var givenKey = string.Format(GivenKeyFormat, loadingUnit.Id);
            this.PutInt(givenKey, given);
        }

        /// <inheritdoc cref="ILoadingUnitsStorage.GetLoadingUnitTaken"/>
        public int GetLoadingUnitTaken(ILoadingUnit loadingUnit)
        {
            var takenKey = string.Format(TakenKeyFormat, loadingUnit.Id);
            // Until a count is set, or when the stored text is not an integer, the unit's Number
            // is returned.
            return this.GetInt(takenKey, loadingUnit.Number);
        }

        /// <inheritdoc cref="ILoadingUnitsStorage.GetLoadingUnitGiven"/>
        public int GetLoadingUnitGiven(ILoadingUnit loadingUnit)
        {
            var givenKey = string.Format(GivenKeyFormat, loadingUnit.Id);
            return this.GetInt(givenKey, loadingUnit.Number);
        }

        /// <inheritdoc cref="ILoadingUnitsStorage.SerializeLoadingUnitExchange"/>
        public string SerializeLoadingUnitExchange(IStation station)
        {
            // Returns null, not an empty JSON array, when there is no station or it has no loading
            // units.
            if (station == null || !station.LoadingUnits.Any())
            {
                return null;
            }

            // Each unit becomes a LoadingUnitEx holding its match code and its current given and
            // taken counts. The counts are read from storage while Json.NET enumerates the
            // projection.
            return Newtonsoft.Json.JsonConvert.SerializeObject(station.LoadingUnits.Select(lu => new LoadingUnitEx { LoadingUnitMatchcode = lu.MatchCode, Given = this.GetLoadingUnitGiven(lu), Taken = this.GetLoadingUnitTaken(lu) }));
        }
    }
}
