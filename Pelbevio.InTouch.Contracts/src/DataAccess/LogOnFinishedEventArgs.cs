/*
 * Immutable event data carrying a logon result and a web service URL, both set once in the
 * constructor.
 */
using System;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    using Pelbevio.InTouch.InTouchService.Contracts;

    internal sealed class LogOnFinishedEventArgs : EventArgs
	{
		public LogOnFinishedEventArgs( LogOnResult result, string webserviceUrl )
		{
			this.Result = result;
            this.WebserviceUrl = webserviceUrl;
		}

        public string WebserviceUrl { get; }

        public LogOnResult Result { get; }
	}
}
