/*
 * Company-scoped content with a version. Its non-nullable CreationTimestamp hides the nullable one
 * from ICreationTimestamp, so the reference type decides which property a caller sees.
 */
using System;
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	[JsonObject(MemberSerialization.OptIn)]
	public interface IInTouchFile : ICreationTimestamp
	{
		int Id { get; set; }

		int CompanyId { get; set; }

		string FileContent { get; set; }

		string Version { get; set; }

		DateTime CreationTimestamp { get; set; }
	}
}
