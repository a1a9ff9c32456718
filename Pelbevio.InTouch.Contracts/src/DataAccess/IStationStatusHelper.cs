/*
 * Boolean predicates on a station's progress, visibility, status changes, scanning, item creation
 * and geofence checks, plus one on whether all of a tour's stations are complete.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	public interface IStationStatusHelper
	{
		bool IsCompleted( IStation station );

        bool IsFinished( IStation station );

		bool CanFinish( IStation station );

		bool IsVisible( IStation station );

		/// <summary>
		/// This overload takes hideFinishedStations explicitly.
		/// </summary>
		bool IsVisible(IStation station, bool hideFinishedStations);

		bool AllStationsComplete( ITour tour );

		bool CanChangeStatus( IStation station );

		bool ScanningAllowed( IStation station );

		bool CreationItemAllowed( IStation station );

		bool IsLastManualStatus( IStation station, InTouchService.Contracts.StationStatus status );

		bool CanExitGoefenceCheck(IStation station);

		bool CanEnterGoefenceCheck(IStation station);
	}
}
