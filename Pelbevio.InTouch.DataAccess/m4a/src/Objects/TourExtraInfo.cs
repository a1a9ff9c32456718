using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess.Objects
{
    /// <summary>
    /// Vehicle dimensions and weights for a tour; null means no value was given.
    /// </summary>
    public class TourExtraInfo: ITourExtraInfo
    {
        public double? AxleWeight { get; set; }
        public double? Length { get; set; }
        public double? OverallWeight { get; set; }
        public double? Height { get; set; }
        public double? Width { get; set; }
        // Members of the current service contracts that the M4A server does not send.
        public string TourCaption { get; set; }
        public string[] TourLines { get; set; }
    }
}
