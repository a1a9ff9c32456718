/*
 * Keeps each station's order as an integer keyed by the station's Id text, with a version counter
 * that rises on every write.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;

namespace Pelbevio.InTouch.DataStorage
{
    internal class StationStorage : InTouchStorage, IStationStorage
    {
        private int version = 1;

        public StationStorage(string path, string personalFolder, IPersistentDictionary<IFileEx, Guid> fileSet) : base(path, personalFolder, fileSet) { }

        public int Version => this.version;

        public int ValuesCount => this.Values.Count;

        public int GetStationOrder(IStation station)
        {
            // -1 is passed as the fallback for a station with no stored order.
            return this.GetInt(station.Id.ToString(), -1);
        }

        public void SetStationOrder(IStation station, int order)
        {
            // The version rises before the write, by one per call, even when the order is
            // unchanged.
            ++this.version;
            this.PutInt(station.Id.ToString(), order);
        }
    }
}
