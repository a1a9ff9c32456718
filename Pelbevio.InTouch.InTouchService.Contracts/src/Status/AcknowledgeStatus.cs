using System;
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Status
{
    /// <summary>
    /// A status containing the information required to persist the acknowledgment of tours or orders.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public sealed class AcknowledgeStatus : GenericStatusBase
    {
        /// <summary>
        /// Determines whether an existing session should be acknowledged or whether a new session should be created.
        /// </summary>
        public bool ForceNewSession { get; set; }

        /// <summary>
        /// Parameterless constructor leaves every base field at its default, so SessionId, StatusId
        /// and Timestamp stay unset until assigned.
        /// </summary>
        public AcknowledgeStatus()
        {
        }

        /// <summary>
        /// Copies all base fields from the given status, including its StatusId, and then replaces
        /// the copied Timestamp with the current UTC time.
        /// </summary>
        public AcknowledgeStatus(GenericStatusBase status)
            : base(status)
        {
            Timestamp = DateTimeOffset.UtcNow;
        }

        #region Overrides of GenericStatusBase

        /// <summary>
        /// Updates the data of the current session.
        /// </summary>
        /// <param name="session">The session the data should be updated for.</param>
        public override void Update(IVehicleSession session)
        {
            // Acknowledgments do not change session data, so calling Update on one always throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
