using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
    /// <summary>
    /// A message status transferred to the server.
    /// </summary>
    /// <seealso cref="IMessageStatus" />
    /// <seealso cref="ICreationTimestamp" />
    /// <seealso cref="IXmlTimestamp" />
    /// <seealso cref="ISyncable" />
    public interface IMessageStatusEx : IMessageStatus, ICreationTimestamp, IXmlTimestamp, ISyncable, IGpsAware
    {
        /// <summary>
        /// Gets or sets a value indicating whether the user has acknowledged the vehicle message.
        /// </summary>
        /// <value><c>true</c> if acknowledgment; otherwise, <c>false</c>.</value>
        bool Acknowledgment { get; set; }
    }
}
