/*
 * File metadata that links to a company, a vehicle, a parent and a revision. Only the members
 * marked [JsonProperty] go into the JSON.
 */
using System;

using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	[JsonObject(MemberSerialization.OptIn)]
	public interface IFile : ICreationTimestamp
	{
		int Id { get; set; }

		int CompanyId { get; set; }

		int? VehicleId { get; set; }

		[JsonProperty]
		FileType Type { get; set; }

		[JsonProperty]
		long? ToNr { get; set; }

		[JsonProperty]
		long? TaNr { get; set; }

		[JsonProperty]
		long? StationId { get; set; }

		[JsonProperty]
		string FileName { get; set; }

		/// <summary>
		/// BinaryContent is not marked for serialization, so a file's JSON carries its Checksum and
		/// metadata but not its bytes.
		/// </summary>
		byte[] BinaryContent { get; set; }

		[JsonProperty]
		string Checksum { get; set; }

		[JsonProperty]
		Guid Guid { get; set; }

		[JsonProperty]
		TransmissionStatus Transmitted { get; set; }

		[JsonProperty]
		DateTime LastChangeTimestamp { get; set; }

		ICompany Company { get; set; }

		[JsonProperty]
		Guid? MessageGuid { get; set; }

		/// <summary>
		/// ParentId, Parent and Revision are not serialized, so one file's JSON never nests another
		/// file.
		/// </summary>
		int? ParentId { get; set; }

		IFile Parent { get; set; }

		IFile Revision { get; set; }

		[JsonProperty]
		string ExternalUrl { get; set; }

		int? Length { get; set; }

		IVehicle Vehicle { get; }

		[JsonProperty]
		long? DocumentCategoryId { get; set; }

		/// <summary>
		/// IsDisplayable is get-only and unmarked, so it is not part of the JSON.
		/// </summary>
		bool IsDisplayable { get; }

		string ProcessedByVersion { get; set; }
	}
}
