using System;
using Pelbevio.InTouch.InTouchService.Contracts.Status;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    /// <summary>
    /// Base contract for statuses; it has no JsonObject attribute, unlike the other status
    /// interfaces.
    /// </summary>
    public interface IGenericStatus : IXmlTimestamp, ICreationTimestamp
    {
        /// <summary>
        /// Id of a vehicle in a status
        /// </summary>
        int VehicleId { get; set; }
        /// <summary>
        /// GUID which identifies a status
        /// </summary>
        Guid? Guid { get; set; }
        /// <summary>
        /// Detail xml of a status
        /// </summary>
        string DetailXml { get; set; }
        /// <summary>
        /// Current status state.
        /// Allowed values are described in StatusState enumeration.
        /// </summary>
        StatusState StatusState { get; set; }
        /// <summary>
        /// Describes whether the status was sent from the client app.
        /// </summary>
        bool FromVehicle { get; set; }
        /// <summary>
        /// Weather this status needs confirmation.
        /// </summary>
        bool? NeedsConfirmation { get; set; }

        /// <summary>
        /// Version of vehicle which has sent this status.
        /// This is extracted from the vehicle session, which must occur always
        /// when sending statuses, because they come from the client app (Incoming XML).
        /// </summary>
        string ProcessedByVersion { get; set; }
    }
}
