/*
 * A loading unit of a station with nullable given and taken counts; UpdateParent sets the station
 * back-reference.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
    internal sealed class LoadingUnit : ILoadingUnit
    {
        public int Id { get; set; }

        public IStation Station { get; set; }

        public string MatchCode { get; set; }

        public string Description { get; set; }

        public int Number { get; set; }

        public int? Given { get; set; }

        public int? Taken { get; set; }

        public void UpdateParent(IStation station)
        {
            this.Station = station;
        }
    }
}
