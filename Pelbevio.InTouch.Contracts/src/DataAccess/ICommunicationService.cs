/*
 * Talks to the web service: each Send method passes one record, or a batch of GPS data, and
 * returns a boolean outcome, and every async member takes a cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.Contracts.ObjectModel;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	using InTouchService.Contracts;

    internal interface ICommunicationService
	{
		bool PoorQuality { get; set; }

		void SetWebServiceUrl( string url );

		Task<bool> CheckConnectionAsync(CancellationToken token);

		Task<bool> SendStationStatusAsync( IStationStatusEx stationStatus, CancellationToken token );

		/// <summary>
		/// A status travels as a type name and a JSON string, with latitude and longitude both
		/// optional.
		/// </summary>
		Task<bool> SendStatusAsync( string type, string statusJson, decimal? latitude, decimal? longitude, CancellationToken token );

		Task<bool> SendTourStatusAsync( ITourStatusEx tourStatus, CancellationToken token );

		Task<bool> SendMessageStatusAsync( IMessageStatusEx messageStatus, CancellationToken token );

		Task<bool> SendDrivingPeriodAsync( IDrivingPeriodEx drivingPeriod, CancellationToken token );

		Task<bool> SendGpsDataAsync( IEnumerable<IGpsDataEx> gpsDatas, CancellationToken token );

		Task<bool> SendMessageAsync( IVehicleMessageEx message, CancellationToken token );

		Task<bool> AddFileAsync( IFileEx file, CancellationToken token );

		/// <summary>
		/// The int result has the same type as the modificationCounter parameter of
		/// GetSessionAsync, so the counter read here can be passed on to it.
		/// </summary>
		Task<int> GetModificationCounterAsync( CancellationToken token );

		Task<IVehicleSession> GetSessionAsync( string sessionId, int modificationCounter, CancellationToken token );

		Task<bool> UploadFileFinishedAsync( IFileEx file, CancellationToken token );

		Task<bool> SendPushNotificationTokenAsync( string token, CancellationToken cancellationToken );

		/// <summary>
		/// Returns the state and its timestamp as a Tuple, read through Item1 and Item2.
		/// </summary>
		Task<Tuple<DrivingState, DateTimeOffset>> GetLastDrivingPeriodAsync( CancellationToken token);

		Task RecalculateSessionAsync(CancellationToken token);
	}
}
