/*
 * Carries a functions dialog request code plus an optional picture string and picture stream, all
 * settable.
 */
using System;
using System.IO;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    public class FunctionsDialogEventArgs : EventArgs
    {
        public FunctionsDialogRequestCode FunctionsDialogRequest { get; set; }

        public string Picture { get; set; }

        public MemoryStream PictureStream { get; set; }
    }
}
