/*
 * Immutable event data holding one message Guid.
 */
using System;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	internal sealed class TextMessageEventArgs : EventArgs
	{
		public TextMessageEventArgs( Guid id )
		{
			this.Id = id;
		}

		public Guid Id { get; }
	}
}
