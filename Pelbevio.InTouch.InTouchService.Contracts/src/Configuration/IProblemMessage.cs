using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// A problem message the driver can pick, with its stop type and follow-up checklist.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public interface IProblemMessage
	{
		/// <summary>
		/// Message text shown for selection.
		/// </summary>
		[JsonProperty]
		string Message { get; }

		/// <summary>
		/// Gets the processing point.
		/// </summary>
		/// <value>The processing point.</value>
		[JsonProperty]
		ProblemMessageTourStopType ProblemMessageTourStopType { get; }

		/// <summary>
		/// Gets a value indicating whether tour stop schould be set incomplete.
		/// </summary>
		/// <value><c>true</c> if tour stop schould be set incomplete; otherwise, <c>false</c>.</value>
		[JsonProperty]
		bool SetTourStopIncomplete { get; }

		/// <summary>
		/// Gets the number of the checklist that should be asked, when this message gets selected.
		/// </summary>
		/// <value>The checklist number.</value>
		[JsonProperty]
		long CheckListNumber { get; }
	}
}
