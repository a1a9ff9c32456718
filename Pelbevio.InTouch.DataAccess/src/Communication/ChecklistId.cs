/*
 * Identifies a checklist storage by the object it belongs to. Each constructor keeps the given
 * tour, station, position, SSCC or message Guid, plus the parents reachable from it, and captures
 * a delegate that ToString uses to build a path-style identifier. For example, checklist 3 on tour
 * 12 gives "12" and "3" joined by the platform's path separator.
 */
using System;
using Pelbevio.InTouch.Contracts.ObjectModel;

namespace Pelbevio.InTouch.DataAccess.Communication
{
	public sealed class CheckListId
	{
		public CheckListId(InTouchService.Contracts.Configuration.IChecklist checklist, InTouchService.Contracts.DataModel.ITour tour)
		{
			this.ChecklistNumber = checklist.Number;
			this.Tour = tour;
			this.IdGetter = () => System.IO.Path.Combine(this.Tour.CarloTourNr.ToString(), this.ChecklistNumber.ToString());
		}

		public CheckListId(InTouchService.Contracts.DataModel.IPosition position)
		{
			this.Position = position;
			this.Station = position.Station;
			this.Tour = this.Station.Tour;
			this.IdGetter = () => System.IO.Path.Combine(this.Position.StationId.ToString(), this.Position.TransportOrderNumber.ToString(), this.Position.GetIdendifier());
		}

		public CheckListId(InTouchService.Contracts.Configuration.IChecklist checklist, Guid guid)
		{
			this.ChecklistNumber = checklist.Number;
			this.MessageGuid = guid;
			this.IdGetter = () => System.IO.Path.Combine(this.ChecklistNumber.ToString(), this.MessageGuid.ToString());
		}

		public CheckListId(InTouchService.Contracts.DataModel.IStation station)
		{
			this.Station = station;
			this.Tour = station.Tour;
			this.IdGetter = () => System.IO.Path.Combine(station.CarloStationId.ToString());
		}

		public CheckListId(InTouchService.Contracts.DataModel.ISscc sscc)
		{
			this.Sscc = sscc;
			this.Position = sscc.Position;
			this.Station = sscc.Position.Station;
			this.Tour = sscc.Position.Station.Tour;
			this.IdGetter = () => System.IO.Path.Combine(this.Position.StationId.ToString(), this.Position.TransportOrderNumber.ToString(), this.Position.PosNumber.ToString(), this.Sscc.Code);
		}

		/// <summary>
		/// The copied IdGetter still closes over the source instance, so ToString reads the
		/// source's Position, MessageGuid and checklist number rather than this copy's.
		/// ChecklistNumber itself is not copied.
		/// </summary>
		public CheckListId(CheckListId checkListId)
		{
			this.Sscc = checkListId.Sscc;
			this.Position = checkListId.Position;
			this.Station = checkListId.Station;
			this.Tour = checkListId.Tour;
			this.MessageGuid = checkListId.MessageGuid;
			this.IdGetter = checkListId.IdGetter;
		}

		public InTouchService.Contracts.DataModel.ISscc Sscc { get; }

		public InTouchService.Contracts.DataModel.IStation Station { get; }

		public InTouchService.Contracts.DataModel.ITour Tour { get; }

		public InTouchService.Contracts.DataModel.IPosition Position { get; }

		/// <summary>
		/// The message identifier reads MessageGuid on every ToString, so setting it changes the
		/// string id.
		/// </summary>
		public Guid MessageGuid { get; set; }

		private long ChecklistNumber { get; }

		private Func<string> IdGetter { get; }

		public override string ToString()
		{
			if (this.IdGetter != null)
			{
				return this.IdGetter.Invoke();
			}

			return string.Empty;
		}
	}
}
