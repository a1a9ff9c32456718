/*
 * StatusId and TransferStatus are serialized, but SentTime is not. Because SentTime is a
 * DateTimeOffset, it keeps the sender's UTC offset.
 */
using System;
using Newtonsoft.Json;

using Pelbevio.InTouch.InTouchService.Contracts.Status;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	[JsonObject(MemberSerialization.OptIn)]
	public interface IGenericStatus : IXmlTimestamp
	{
		[JsonProperty]
		string StatusId { get; set; }

		DateTimeOffset SentTime { get; set; }

		[JsonProperty]
		StatusState TransferStatus { get; set; }
	}
}
