namespace Pelbevio.InTouch.InTouchService.Contracts
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;
	using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;

	/// <summary>
	///  Interface of a service responsible for communication with Carlo mobile service.
	/// </summary>
	public interface IMobileService : IDisposable
	{
		/// <summary>
		///   SendGpsData sends GPS data as a byte array to mobile service level.
		/// </summary>
		/// <param name="csvListCompressed">GPS data compressed to zlib format</param>
		Task<bool> SendGpsDataAsync(byte[] csvListCompressed, CancellationToken token);

		/// <summary>
		///   SendDrivingPeriod sends driving state to mobile service level.
		/// </summary>
		Task<bool> SendDrivingPeriodAsync(DateTimeOffset timestamp, int status, CancellationToken token);

		/// <summary>
		///   SendStationStatus sends station status to mobile service level.
		/// </summary>
		Task<bool> SendStationStatusAsync(int tour, int station, DateTimeOffset timestamp, int status, string detailXml, string wab1, string wab2, string checklist, string loadingUnitsExchange, bool preventNewStatus, decimal? latitude, decimal? longitude, CancellationToken token);

		/// <summary>
		///   SendTourStatus sends tour status to mobile service level.
		/// </summary>
		Task<bool> SendTourStatusAsync(int tour, DateTimeOffset timestamp, string detailXml, int status, bool confirm, string customData, decimal? latitude, decimal? longitude, CancellationToken token);

		/// <summary>
		///   SendMessageStatus sends free text message status to mobile service level.
		/// </summary>
		Task<bool> SendMessageStatusAsync(DateTimeOffset timestamp, int status, Guid guid, bool confirm, decimal? latitude, decimal? longitude, CancellationToken token);

		/// <summary>
		///   SendMessage sends free text message to mobile service level.
		/// </summary>
		Task<bool> SendMessageAsync(string text, DateTimeOffset timestamp, Guid guid, CancellationToken token);

		/// <summary>
		///   SendStatus sends status message to mobile service level.
		/// </summary>
		/// <param name="type">status type</param>
		/// <param name="statusJson">status json string</param>
		/// <param name="latitude">latitude of the last know position</param>
		/// <param name="longitude">longitude of the last know position</param>
		Task<bool> SendStatusAsync(string type, string statusJson, decimal? latitude, decimal? longitude, CancellationToken token);

		/// <summary>
		/// This methods requests entire hashcode status of any object in the UNIVERS
		/// Starting with cached version, the SERVICE only transfers the differences in the UNIVERS.
		/// </summary>
		Task<int> GetModificationCounterAsync(CancellationToken token);

		/// <summary>
		/// Takes the counter from GetModificationCounterAsync and returns the session as raw bytes.
		/// </summary>
		Task<byte[]> GetSessionAsync(int modificationCounter, CancellationToken token);

		/// <summary>
		///   Checks if the currently logged in user (session) check if the user (session) is logged on the corresponding server instance of the InTouch solution.
		/// </summary>
		Task<bool> LoggedInAsync(CancellationToken token);

		/// <summary>
		///   Logs in a driver and a vehicle to the InTouch solution. This method contains all necessary legacy CARLO logic for logging in.
		/// </summary>
		/// <returns>On success GUID and URL of the session. Otherwise, appropriate exception is thrown.</returns>
		Task<string> LoginAsync(InTouchLoginDto login, CancellationToken token);

		/// <summary>
		///   Checks company info against authentication provider and server business logic
		/// </summary>
		Task<Tuple<bool, string>> LoginCompanyAsync(int company, int companyPin, CancellationToken token);

		/// <summary>
		/// Gets the server URL that corresponds to the specified company ID.
		/// </summary>
		Task<string> GetClientUrlAsync(int company, CancellationToken token);

		/// <summary>
		/// Logs removes existing session
		/// </summary>
		Task<bool> LogoutSessionAsync(CancellationToken token);

		/// <summary>
		/// Checks if the driver and vehicle matches login parameters (logged in in InTouch).
		/// </summary>
		Task<string> CheckDuplicatedLoginAsync(InTouchLoginDto login, CancellationToken token);

		/// <summary>
		///   Gets last DrivingState information from the server
		/// </summary>
		Task<Tuple<DrivingState, DateTimeOffset>> GetLastDrivingPeriodAsync(CancellationToken token);

		/// <summary>
		/// This method adds a new file.
		/// </summary>
		Task<string> AddFileAsync(Guid guid, string checksum, string filename, FileType type, long? tonr, long? tanr, long? stnr, int length, Guid? messageGuid, Guid? parentGuid, long? documentCategoryId, CancellationToken token);

		/// <summary>
		/// This method is called once a file has been transferred and needs to be uploaded to the SAN / AZURE BLOB
		/// </summary>
		Task<bool> UploadFileFinishedAsync(Guid guid, string url, CancellationToken token);

		/// <summary>
		/// Deletes a file.
		/// </summary>
		Task<bool> DeleteFileAsync(Guid guid, CancellationToken token);

		/// <summary>
		/// Returns whether the service can be reached.
		/// </summary>
		Task<bool> ConnectivityTestAsync(CancellationToken token);

		/// <summary>
		///   Sends new push notification token to mobile service level.
		/// </summary>
		Task<bool> SendPushNotificationTokenAsync(string token, CancellationToken cancellationToken);

		/// <summary>
		/// Recalculate session.
		/// </summary>
		Task RecalculateSessionAsync(CancellationToken cancellationToken);
	}
}
