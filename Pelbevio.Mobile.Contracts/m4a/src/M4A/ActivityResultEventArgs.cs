using System;

namespace Pelbevio.Mobile.Contracts.M4A
{
    /// <summary>
    /// Outcome of an interaction started for a result; ResultCode reduces it to success or failure.
    /// </summary>
    public sealed class ActivityResultEventArgs : EventArgs
    {
        public ActivityResultEventArgs(int requestCode, bool resultCode, object bundle)
        {
            this.RequestCode = requestCode;
            this.ResultCode = resultCode;
            this.ResultBundle = bundle;
        }

        public int RequestCode { get; }

        public bool ResultCode { get; }

        public object ResultBundle { get; }
    }
}
