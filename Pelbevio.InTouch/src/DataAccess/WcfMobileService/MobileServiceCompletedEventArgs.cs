/*
 * Event arguments for finished asynchronous calls to the mobile service. A generic base keeps the
 * raw result array and passes error, cancellation and user state to AsyncCompletedEventArgs. Each
 * subclass fixes the result type of one operation. Reading Result first calls
 * RaiseExceptionIfNecessary, which throws on a recorded error or a cancellation. Only then is the
 * last array element cast to T.
 */
namespace Pelbevio.InTouch.DataAccess.WcfMobileService {
    using System;
    using System.ComponentModel;

    /// <summary>
    /// The outcome of an event-based call of MobileServiceClient: its results are the out values followed
    /// by the return value; reading Result rethrows the call's error.
    /// </summary>
    public class MobileServiceCompletedEventArgs<T> : AsyncCompletedEventArgs {

        /// <summary>
        /// The array is kept as given; the base class holds the error and cancellation.
        /// </summary>
        private readonly object[] results;

        public MobileServiceCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public T Result {
            get {
                this.RaiseExceptionIfNecessary();
                // The last element is the return value; for { "x", true } a bool Result is true.
                // An empty array fails here, and a null last element fails to unbox for bool or
                // int but gives null for string or byte[].
                return (T)this.results[this.results.Length - 1];
            }
        }
    }

    /// <summary>
    /// Result is the bool return of sending GPS data.
    /// </summary>
    public class SendGpsDatasCompletedEventArgs : MobileServiceCompletedEventArgs<bool> {
        public SendGpsDatasCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// Result is the bool return of sending a driving period.
    /// </summary>
    public class SendDrivingPeriodCompletedEventArgs : MobileServiceCompletedEventArgs<bool> {
        public SendDrivingPeriodCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class SendStationStatusAdvCompletedEventArgs : MobileServiceCompletedEventArgs<bool> {
        public SendStationStatusAdvCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class SendTourStatusCompletedEventArgs : MobileServiceCompletedEventArgs<bool> {
        public SendTourStatusCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class SendMessageStatusCompletedEventArgs : MobileServiceCompletedEventArgs<bool> {
        public SendMessageStatusCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class SendMessageCompletedEventArgs : MobileServiceCompletedEventArgs<bool> {
        public SendMessageCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// Result is an int, the service's modification counter.
    /// </summary>
    public class GetModificationCounterCompletedEventArgs : MobileServiceCompletedEventArgs<int> {
        public GetModificationCounterCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// Result is the byte array exactly as returned; nothing here unpacks it.
    /// </summary>
    public class GetNewToursCompressedCompletedEventArgs : MobileServiceCompletedEventArgs<byte[]> {
        public GetNewToursCompressedCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class LoggedInCompletedEventArgs : MobileServiceCompletedEventArgs<bool> {
        public LoggedInCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// Result is the string the login call returned.
    /// </summary>
    public class LoginAdvCompletedEventArgs : MobileServiceCompletedEventArgs<string> {
        public LoginAdvCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class VerifyCompanyCompletedEventArgs : MobileServiceCompletedEventArgs<bool> {
        public VerifyCompanyCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// Result is the client address text the service returned.
    /// </summary>
    public class GetClientUrlCompletedEventArgs : MobileServiceCompletedEventArgs<string> {
        public GetClientUrlCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class LogoutSessionCompletedEventArgs : MobileServiceCompletedEventArgs<bool> {
        public LogoutSessionCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// Result is a string, unlike the bool results of most calls here.
    /// </summary>
    public class CheckDuplicatedLoginCompletedEventArgs : MobileServiceCompletedEventArgs<string> {
        public CheckDuplicatedLoginCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// Result is the int return for the last driving period.
    /// </summary>
    public class GetLastDrivingPeriodCompletedEventArgs : MobileServiceCompletedEventArgs<int> {
        public GetLastDrivingPeriodCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// Result is the string the service returned for the added file.
    /// </summary>
    public class AddFileCompletedEventArgs : MobileServiceCompletedEventArgs<string> {
        public AddFileCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class UploadFileFinishedCompletedEventArgs : MobileServiceCompletedEventArgs<bool> {
        public UploadFileFinishedCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class DeleteFileCompletedEventArgs : MobileServiceCompletedEventArgs<bool> {
        public DeleteFileCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// Result is the bool outcome of the connectivity test.
    /// </summary>
    public class ConnectivityTestCompletedEventArgs : MobileServiceCompletedEventArgs<bool> {
        public ConnectivityTestCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// Result is the bool return of sending a push notification token.
    /// </summary>
    public class SendPushNotificationTokenCompletedEventArgs : MobileServiceCompletedEventArgs<bool> {
        public SendPushNotificationTokenCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
}
