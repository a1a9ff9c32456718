namespace Pelbevio.InTouch.Contracts.DataAccess
{
    /// <summary>
    /// Result of a file upload.
    /// </summary>
    public enum UploadFileResult
    {
        /// <summary>
        /// The file has not been uploaded.
        /// </summary>
        None,

        /// <summary>
        /// The file has been uploaded.
        /// </summary>
        Uploaded,

        /// <summary>
        /// The file upload failed.
        /// </summary>
        Failed,

        /// <summary>
        /// The file upload has been ignored.
        /// </summary>
        Ignored,
        Success = Uploaded,
    }
}
