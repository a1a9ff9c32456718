using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// Base station settings, also used per transport type.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public interface IStationConfiguration
	{
		/// <summary>
		/// Station type key, matched by GetStationConfiguration.
		/// </summary>
		[JsonProperty]
		long TypeNumber { get; }

		/// <summary>
		///  Gets the device version of the station description.
		/// </summary>
		[JsonProperty]
		string TypeDescription { get; }

		/// <summary>
		///  Gets the processing point for driver unloading signature.
		/// </summary>
		[JsonProperty]
		ActionTrigger SignatureUnloadingAction { get; }

		/// <summary>
		///  Gets the processing point for driver loading signature.
		/// </summary>
		[JsonProperty]
		ActionTrigger SignatureLoadingAction { get; }

		/// <summary>
		/// Gets the path to an app media signature image.
		/// </summary>
		[JsonProperty]
		string SignatureImageRef { get; }

		/// <summary>
		/// Gets a value indicating whether signature should be entered manually.
		/// </summary>
		[JsonProperty]
		bool SignatureSetManual { get; }

		/// <summary>
		///  Gets the loading check list number.
		/// </summary>
		[JsonProperty]
		long LoadingChecklistNumber { get; }

		/// <summary>
		///  Gets the processing point for loading checklist.
		/// </summary>
		[JsonProperty]
		ActionTrigger LoadingChecklistAction { get; }

		/// <summary>
		///  Gets the unloading check list number.
		/// </summary>
		[JsonProperty]
		long UnloadingChecklistNumber { get; }

		/// <summary>
		///  Gets the processing point for unloading checklist.
		/// </summary>
		[JsonProperty]
		ActionTrigger UnloadingChecklistAction { get; }

		/// <summary>
		/// Gets a value indicating whether checklist should be set manually (if <c>false</c> the checklist is read only).
		/// </summary>
		[JsonProperty]
		bool StationChecklistManual { get; }

		/// <summary>
		///  Gets the loading items check list number.
		/// </summary>
		[JsonProperty]
		long LoadingItemsChecklistNumber { get; }

		/// <summary>
		///  Gets the unloading items check list number.
		/// </summary>
		[JsonProperty]
		long UnloadingItemsChecklistNumber { get; }
	}
}
