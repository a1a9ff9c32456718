namespace Pelbevio.InTouch.InTouchService.Contracts
{
	/// <summary>
	///   Carlo's equivalent to STR_TRANSMISSION_STATUS.
	/// </summary>
	public enum TransmissionStatus : short
	{
		/// <summary>
		/// New to Synced take 0 to 3 and 4 is skipped; after MarkedDelete = 5 the rest count on,
		/// None = 6 up to Uploaded = 10.
		/// </summary>
		New,
		ToUpload,
		ToDownload,
		Synced,
		MarkedDelete = 5,
		None,
		Downloaded,
		Delete,
		Pending,
		Uploaded,
		Paused = 11,
		// A file made on the device (also a new log file) waits in Pending until it is registered.
		Created = Pending,
		Force = Pending,
		Undefined = Pending,
		NotTransmitted = Pending,
		UploadPending = ToUpload,
		DownloadPending = ToDownload,
		Transmitted = Synced,
		Sent = Synced,
		Synchronized = Synced,
		TransmittedAndFinished = Synced,
		ReadyToReceive = Synced,
		Completed = Uploaded,
		ToConfirmationUpload = Uploaded,
		Finished = Uploaded,
		DeletePending = MarkedDelete,
		ToDelete = MarkedDelete,
		Deleted = Delete,
		Removed = Delete,
		// The M4A app's names.
		ToBeUploaded = ToUpload,
		ToBeDownloaded = ToDownload,
		ToBeDeleted = MarkedDelete,
		Sucessfull = Synced,
		DeletedAtBackend = Delete,
		ToBeChecked = 12,
		ToRemove,
		// A file made on the device is registered (AddFile) once it is new: written whole (Waiting) or
		// attached to the message its checklist became (New).
		ReadyToTransmit = New,
		Waiting = New,
		Failed = 16,
		Cancelled,
		NotAvailable,
		Mandatory,
		KO,
		Transferred = Synced,
	}
}
