namespace Pelbevio.InTouch.DataStorage
{
    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.InTouch.Contracts.ObjectModel;
    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
    using System;

    /// <summary>
    /// Offline storage of the loading units taken and given at a station.
    /// </summary>
    internal class LoadingUnitsStorage : InTouchStorage, ILoadingUnitsStorage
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

        public void SetLoadingUnitTaken(ILoadingUnit loadingUnit, int taken)
        {
            // Keys look like "42_Taken" for unit Id 42; they share the settings store with other
            // keys.
            this.PutInt(string.Format(TakenKeyFormat, loadingUnit.Id), taken);
        }

        public void SetLoadingUnitGiven(ILoadingUnit loadingUnit, int given)
        {
            this.PutInt(string.Format(GivenKeyFormat, loadingUnit.Id), given);
        }

        public int GetLoadingUnitTaken(ILoadingUnit loadingUnit)
        {
            // With no stored count, the unit's own Number is the default, so an untouched unit
            // reports its full number as taken.
            return this.GetInt(string.Format(TakenKeyFormat, loadingUnit.Id), loadingUnit.Number);
        }

        public int GetLoadingUnitGiven(ILoadingUnit loadingUnit)
        {
            // Same default as taken: an unrecorded given count falls back to the unit's Number.
            return this.GetInt(string.Format(GivenKeyFormat, loadingUnit.Id), loadingUnit.Number);
        }
    }
}
