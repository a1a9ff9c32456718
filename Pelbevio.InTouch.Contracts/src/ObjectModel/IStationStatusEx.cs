using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
    /// <summary>
    /// A station status transferred to the server.
    /// </summary>
    /// <seealso cref="IStationStatus" />
    /// <seealso cref="ICreationTimestamp" />
    /// <seealso cref="IXmlTimestamp" />
    /// <seealso cref="ISyncable" />
    public interface IStationStatusEx : IStationStatus, ICreationTimestamp, IXmlTimestamp, ISyncable, IGpsAware
    {
        /// <summary>
        /// Gets or sets a value indicating whether [prevent new status].
        /// </summary>
        /// <value><c>true</c> if [prevent new status]; otherwise, <c>false</c>.</value>
        bool PreventNewStatus { get; set; }
    }
}
