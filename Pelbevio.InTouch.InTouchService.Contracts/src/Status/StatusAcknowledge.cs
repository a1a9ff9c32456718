using System;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Status
{
    /// <summary>
    /// Base fields start with a null SessionId and null GPS, but still get a new StatusId, the
    /// current time and the New state.
    /// </summary>
    internal sealed class StatusAcknowledge : GenericStatusBase
    {
        public StatusAcknowledge() : base(null, null)
        {
        }

        #region Overrides of GenericStatusBase

        /// <summary>
        /// Updates the data of the current session.
        /// </summary>
        /// <param name="session">The session the data should be updated for.</param>
        public override void Update(IVehicleSession session)
        {
            // This status only acknowledges transfer and never changes session data, so Update
            // always throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
