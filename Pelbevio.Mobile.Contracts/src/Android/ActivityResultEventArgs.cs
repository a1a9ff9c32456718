/*
 * Immutable carrier for an activity result: a request code, a boolean result flag and an untyped
 * bundle, all set once in the constructor.
 */
namespace Pelbevio.Mobile.Contracts.Android
{
    internal sealed class ActivityResultEventArgs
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
