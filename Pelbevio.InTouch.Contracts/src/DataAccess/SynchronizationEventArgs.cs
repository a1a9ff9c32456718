/*
 * Immutable event data: whether new data arrived and how many records were sent.
 */
using System;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	public sealed class SynchronizationEventArgs : EventArgs
	{
		public SynchronizationEventArgs( bool newData, int recordSent )
		{
			this.NewData = newData;
            this.RecordSent = recordSent;
		}

        public bool NewData { get; }

        public int RecordSent { get; }
	}
}
