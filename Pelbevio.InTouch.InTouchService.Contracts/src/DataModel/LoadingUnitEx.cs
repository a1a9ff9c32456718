namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	using Configuration;
	using Newtonsoft.Json;

	/// <summary>
	/// Json serializable loading unit exchange information
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public sealed class LoadingUnitEx
	{
		/// <summary>
		/// Gets or sets the loading unit matchcode
		/// </summary>
		[JsonProperty]
		public string LoadingUnitMatchcode { get; set; }

		/// <summary>
		/// Gets or sets count of given loading units
		/// </summary>
		[JsonProperty]
		public int Given { get; set; }

		/// <summary>
		/// Gets or sets count of taken loading units
		/// </summary>
		[JsonProperty]
		public int Taken { get; set; }
	}
}
