/*
 * Serialized entry that pairs a document category, by long id and designation, with four flags for
 * gallery, camera, scan and attach. DocumentCategoryAssignments holds an array of these entries.
 */
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	[JsonObject(MemberSerialization.OptIn)]
	public interface IInTouchDocumentCategoryAssignment
	{
		[JsonProperty]
		long DocumentCategoryId { get; }

		[JsonProperty]
		string Designation { get; }

		[JsonProperty]
		bool GalleryAction { get; }

		[JsonProperty]
		bool TakePictureAction { get; }

		[JsonProperty]
		bool ScanDocumentAction { get; }

		[JsonProperty]
		bool AttachDocumentAction { get; }
	}
}
