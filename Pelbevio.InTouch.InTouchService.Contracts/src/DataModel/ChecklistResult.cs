namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	using Configuration;
	using Newtonsoft.Json;

	/// <summary>
	/// Checklist results that could be processed separately.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public sealed class ChecklistResult
	{
		/// <summary>
		/// Gets or sets the checklist number
		/// </summary>
		[JsonProperty]
		public long Number { get; set; }

		/// <summary>
		/// Gets or sets the checklist matchcode
		/// </summary>
		[JsonProperty]
		public string Matchcode { get; set; }

		/// <summary>
		/// Gets or sets the checklist items
		/// </summary>
		[JsonProperty]
		public CarloFieldValue[] Items { get; set; }
	}
}
