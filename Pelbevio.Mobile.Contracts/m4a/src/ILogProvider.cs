using System;
using System.Collections.Generic;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// The app's log and crash files: the user, contact and description go with an upload; NewFileAvailable
    /// tells of a new file to send.
    /// </summary>
    public interface ILogProvider
    {
        event EventHandler<NewFileEventArgs> NewFileAvailable;

        string UserId { get; set; }

        string Contact { get; set; }

        string Descritpiton { get; set; }

        /// <summary>
        /// Paths of the log files of the last given days.
        /// </summary>
        IEnumerable<string> GetLogList(int days);

        void Halt();
    }
}
