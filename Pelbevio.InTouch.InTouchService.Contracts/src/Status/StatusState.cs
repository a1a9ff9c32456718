namespace Pelbevio.InTouch.InTouchService.Contracts.Status
{
    /// <summary>
    /// Describes current status state.
    /// </summary>
    public enum StatusState : short
    {
        /// <summary>
        /// Initial status state
        /// </summary>
        New,

        /// <summary>
        /// When XML with status received, service will change status state to accepted.
        /// </summary>
        Accepted,

        /// <summary>
        /// When status gets applied on the server, the status changes to Sent status.
        /// </summary>
        Sent,

        /// <summary>
        /// When a status received by the driver, the status changes to ToAcknowledge status. That means that the driver must
        /// acknowledge this status.
        /// </summary>
        ToAcknowledge,

        /// <summary>
        /// This status state is used for the statuses which need to be additionally confirmed by the driver.
        /// </summary>
        Acknowledge,

        /// <summary>
        /// Invalid status which can't be applied on the server.
        /// </summary>
        Invalid,

        /// <summary>
        /// Beginning of the status states which are used only by the backend processes.
        /// </summary>
        BackendStatusStart = 100,

        /// <summary>
        /// Some status procesing is in the progress.
        /// </summary>
        Processing,

        /// <summary>
        /// Status is alrady processed by the some long running backend process.
        /// </summary>
        Processed,

        /// <summary>
        /// Error occured in the long running backend process.
        /// </summary>
        Error,

        /// <summary>
        /// Follows Error implicitly, so its value depends on member order; insert new members only
        /// after it.
        /// </summary>
        AcknowlageByDevice,
        // The device's names for its side of the transfer.
        Created = New,
        Waiting = New,
        CreateToSend = Sent,
        Active = Sent,
        Modified = Sent,
        SentTransfer = Accepted,
        ReceivedServer = ToAcknowledge,
        SentToAcknowledge = Acknowledge,
        Delete = AcknowlageByDevice,
        TransferError = Error,
    }
}
