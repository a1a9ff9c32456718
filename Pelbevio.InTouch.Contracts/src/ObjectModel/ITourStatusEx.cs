using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
    /// <summary>
    /// A tour status transferred to the server.
    /// </summary>
    /// <seealso cref="ITourStatus" />
    /// <seealso cref="ICreationTimestamp" />
    /// <seealso cref="IXmlTimestamp" />
    /// <seealso cref="ISyncable" />
    public interface ITourStatusEx : ITourStatus, ICreationTimestamp, IXmlTimestamp, ISyncable, IGpsAware
    {
        /// <summary>
        /// Gets or sets a value indicating whether the user has acknowledged the tour.
        /// </summary>
        /// <value><c>true</c> if acknowledgment; otherwise, <c>false</c>.</value>
        bool Acknowledgment { get; set; }
    }
}
