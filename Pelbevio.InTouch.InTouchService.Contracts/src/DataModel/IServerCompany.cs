using System;
using System.Collections.Generic;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    /// <summary>
    /// Not JSON-annotated; these server-only fields extend the company shared with clients.
    /// </summary>
    public interface IServerCompany : ICompany
    {
        string ComServerPassword { get; set; }
        string CompanyPin { get; set; }
        /// <summary>
        /// Getter only in the contract, so these values are set only by the implementation.
        /// </summary>
        string AlternativeUrl { get; }
        string AlternativeRestUrl { get; }
        string Version { get; set; }

        DateTime? LastCommTimestamp { get; set; }
        DateTime? LastRequestTimestamp { get; set; }
        DateTime? LastStatusTimestamp { get; set; }
        /// <summary>
        /// Nullable scheduling timestamps; null means the event has not happened or been planned
        /// yet.
        /// </summary>
        DateTime? PreviousGetTime { get; set; }
        DateTime? NextGetTime { get; set; }
        DateTime? NextReadTime { get; set; }
        DateTime? PeriodStart { get; set; }
        string ReportSource { get; }
        string TimeZone { get; }
        /// <summary>
        /// Nullable, so code must choose a fallback when no period count or size limit is set.
        /// </summary>
        int? PeriodCount { get; set; }
        int? MaxXmlsSize { get; }
        string LastDriverConfigVersion { get; set; }
        string DriverConfigParts { get; set; }
        string LastVehicleConfigVersion { get; set; }
        string VehicleConfigParts { get; set; }
        /// <summary>
        /// Nullable; null is distinct from false, so checks must treat both deliberately.
        /// </summary>
        bool? Disabled { get; set; }
        DateTime? DisabledAt { get; set; }

        /// <summary>
        /// Indicates whether this company has planned toures are transferred to the device and
        /// are planned for a carrier who is not working with the device.
        /// If the parameter value is false (default) then this station are ignored.
        /// Otherwise carrier is created.
        /// </summary>
        bool? ShowSeparateActiveCarrier { get; set; }

        /// <summary>
        /// Navigation collections, read-only through this contract.
        /// </summary>
        IEnumerable<IDriver> Drivers { get; }
        IEnumerable<IVehicle> Vehicles { get; }
    }
}
