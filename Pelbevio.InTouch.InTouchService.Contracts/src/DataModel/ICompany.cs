/*
 * Company record where every member except Id is serialized, including the read-only Files and
 * ConnectionString. Id and CompanyId are two separate int values.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	[JsonObject(MemberSerialization.OptIn)]
	public interface ICompany
	{
		int Id { get; set; }

		[JsonProperty]
		string Name { get; set; }

		[JsonProperty]
		int CompanyId { get; set; }

		[JsonProperty]
		string AlternativeClientUrl { get; set; }

		[JsonProperty]
		string AlternativeRestClientUrl { get; set; }

		[JsonProperty]
		IEnumerable<IFile> Files { get; }

		[JsonProperty]
		string ConnectionString { get; }
	}
}
