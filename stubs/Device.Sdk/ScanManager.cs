// Stand-in for Point Mobile's scanner SDK (a device not present here). ScanManager.Scan is a code read while
// decoding is on: with result type 0 (user message) the SDK broadcasts "device.common.USERMSG", and the app
// fetches the text with ADecodeGetResult.
using Android.App;
using Android.Content;
using Device.Common;

namespace Device.Common
{
    public sealed class DecodeResult : Java.Lang.Object
    {
        internal string Text { get; set; }

        public DecodeResult Recycle()
        {
            Text = null;
            return this;
        }

        public override string ToString() => Text ?? string.Empty;
    }
}

namespace Device.Sdk
{
    public sealed class ScanManager : Java.Lang.Object
    {
        private static string lastRead;
        private static bool decodeEnabled;
        private static int resultType;

        public void ADecodeAPIDeinit() => decodeEnabled = false;
        public void ADecodeSetResultType(int type) => resultType = type;
        public void ADecodeSetTriggerMode(int mode) { }
        public void ADecodeSetDecodeEnable(int enable) => decodeEnabled = enable != 0;
        public void ADecodeGetResult(DecodeResult result) => result.Text = lastRead;

        /// <summary>Reads the code if decoding is on; true if it was read.</summary>
        public static bool Scan(string code)
        {
            if (!decodeEnabled)
                return false;
            lastRead = code;
            if (resultType == 0)
                Application.Context.SendBroadcast(new Intent("device.common.USERMSG").PutExtra("EXTRA_USERMSG", true));
            return true;
        }
    }
}
