/*
 * Tracks the scanning state, raises events when that state changes and when a scan completes, and
 * holds the last ISscc, the current position and the current master string.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	public interface IBarcodeCollector
	{
		event EventHandler<ValueEventArgs<ScanningStates>> ScanningStateChanged;

		event EventHandler<ValueEventArgs<string>> ScanCompleted;

		ScanningStates ScanningState { get; }

		ISscc LastSscc { get; set; }

		IPosition CurrentPosition { get; set; }

		string CurrentMaster { get; set; }

		/// <summary>
		/// ScanningState is read-only, so state changes go through AddState and RemoveState and are
		/// tested with CheckScanningState.
		/// </summary>
		void AddState( ScanningStates state );

		void RemoveState( ScanningStates state );

		bool CheckScanningState( ScanningStates state );

		Task SetScanStatusAsync( ISscc sscc, string master, bool checklist = true, bool force = false );

		ISscc FindSsccByCode(IEnumerable<ITour> tours, string code);
	}
}
