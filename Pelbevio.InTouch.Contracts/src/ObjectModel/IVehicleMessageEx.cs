using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
    /// <summary>
    /// A vehicle message transferred from and to the server.
    /// </summary>
    /// <seealso cref="IMessage" />
    /// <seealso cref="ICreationTimestamp" />
    /// <seealso cref="IXmlTimestamp" />
    /// <seealso cref="ISyncable" />
    public interface IVehicleMessageEx : IMessage, ICreationTimestamp, IXmlTimestamp, ISyncable
    {
        /// <summary>
        /// Gets or sets the storage path of the checklist to use.
        /// </summary>
        /// <value>
        /// The storage path of the checklist to use.
        /// </value>
        string ChecklistStoragePath { get; set; }
    }
}
