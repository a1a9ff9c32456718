using System;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// The name of a new log or crash file (public here: ILogProvider raises it).
    /// </summary>
    public sealed class NewFileEventArgs : EventArgs
    {
        public NewFileEventArgs(string fileName)
        {
            this.FileName = fileName;
        }

        public string FileName { get; }
    }
}
