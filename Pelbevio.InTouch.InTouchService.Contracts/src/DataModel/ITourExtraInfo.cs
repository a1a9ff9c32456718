using System;
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    /// <summary>
    /// All members nullable or reference types; any may be absent.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public interface ITourExtraInfo
    {
        /// <summary>
        /// Axe weight of the vehicle.
        /// </summary>
        [JsonProperty]
        double? AxleWeight { get; set; }

        /// <summary>
        /// Length of vehicle with cargo
        /// </summary>
        [JsonProperty]
        double? Length { get; set; }

        /// <summary>
        /// Overall weight of vehicle with cargo.
        /// </summary>
        [JsonProperty]
        double? OverallWeight { get; set; }

        /// <summary>
        /// Units are not defined by this contract; sender and receiver must agree.
        /// </summary>
        [JsonProperty]
        double? Height { get; set; }
        [JsonProperty]
        double? Width { get; set; }

        /// <summary>
        /// Title text for the tour.
        /// </summary>
        [JsonProperty]
        string TourCaption { get; set; }

        /// <summary>
        /// Array of the lines which are important for the tour as one.
        /// These lines can be shown in the labels.
        /// </summary>
        [JsonProperty]
        string[] TourLines { get; set; }
    }
}
