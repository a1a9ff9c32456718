/*
 * Internal event data that carries one file name, stored exactly as passed in.
 */
using System;

namespace Pelbevio.Mobile.Contracts
{
    internal sealed class NewFileEventArgs : EventArgs
    {
        public NewFileEventArgs(string fileName)
        {
            this.FileName = fileName;
        }

        public string FileName { get; }
    }
}
