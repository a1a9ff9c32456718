/*
 * Holds one loading unit of a station; UpdateParent points Station at its owner, and
 * Station.UpdateParent calls it for each of its loading units.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess.Objects
{
    public class LoadingUnit : ILoadingUnit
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
            Station = station;
        }
    }
}
