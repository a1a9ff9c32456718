/*
 * Status carrying a driver's change to an order item: an amount plus optional package and content.
 * Update finds the item's station by StationId and its counterpart by UnloadingStationId within
 * the same tour. It then writes the same detail lines onto the item's position at both stations,
 * creating the position where it is missing. If either station is missing, nothing is written and
 * the status turns Invalid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Objects;

namespace Pelbevio.InTouch.InTouchService.Contracts.Status
{
    /// <summary>
    /// A status containing the information required to update order item by the driver
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class UpdateOrderItemStatus : GenericStatusBase, IStationReletedStatus
    {
        public UpdateOrderItemStatus(string sessionId, (decimal Latitude, decimal Longitude)? gpsData)
            : base(sessionId, gpsData)
        {
        }

        protected UpdateOrderItemStatus(UpdateOrderItemStatus status)
            : base(status)
        {
            ItemGuid = status.ItemGuid;
            StationId = status.StationId;
            UnloadingStationId = status.UnloadingStationId;
            Amount = status.Amount;
            Package = status.Package;
            Content = status.Content;
        }

        public Guid ItemGuid { get; set; }

        public int StationId { get; set; }

        public int UnloadingStationId { get; set; }

        public decimal Amount { get; set; }

        public string Package { get; set; }

        public string Content { get; set; }

        #region Overrides of GenericStatusBase

        /// <summary>
        /// Updates the data of the current session.
        /// </summary>
        /// <param name="session">The session the data should be updated for.</param>
        public override void Update(IVehicleSession session)
        {
            var station = session.Vehicle.Tours.SelectMany(t => t.Stations)
                .FirstOrDefault(s => s.Id == StationId);
            // The counterpart is looked up only inside the first station's tour, so a matching id
            // in another tour is not found.
            var correspondingStation = station?.Tour.Stations.FirstOrDefault(s => s.Id == UnloadingStationId);

            if (station is null || correspondingStation is null)
            {
                TransferStatus = StatusState.Invalid;
                return;
            }

            // Each call gives a position it creates the other station's transport order number, so
            // both sides of the pair hold the item.
            this.UpdatePosition(station, correspondingStation);
            this.UpdatePosition(correspondingStation, station);
        }

        private void UpdatePosition(IStation station, IStation corespondingStation)
        {
            var position = station.Positions.FirstOrDefault(p => p.ItemGuid == ItemGuid);
            if (position == null)
            {
                // A new position is editable only while this status is still New, and it is linked
                // to its station before it is added.
                var newPosition = new Position
                {
                    ItemGuid = ItemGuid,
                    EditAllowed = TransferStatus == StatusState.New,
                    TransportOrderNumber = corespondingStation?.TaNr,
                };
                newPosition.UpdateParent(station);
                ((Station)station).AddPosition(newPosition);
                position = newPosition;
            }

            // Details are replaced as a whole, so lines from an earlier update that are missing
            // now, such as a dropped package, disappear.
            position.Details = new DetailXml
            {
                Lines = this.GetValues().ToArray()
            };
        }

        private IEnumerable<IDetailXmlDynText> GetValues()
        {
            // Amount always comes first and uses the current culture, so 2.5 is written as 2,5
            // under a German culture.
            yield return new DetailXmlDynText
            {
                Name = nameof(this.Amount),
                Value = this.Amount.ToString(CultureInfo.CurrentCulture),
            };

            // Package and content lines are skipped only when null; an empty string still produces
            // a line.
            if (this.Package != null)
            {
                yield return new DetailXmlDynText
                {
                    Name = nameof(this.Package),
                    Value = this.Package,
                };
            }

            if (this.Content != null)
            {
                yield return new DetailXmlDynText
                {
                    Name = nameof(this.Content),
                    Value = this.Content,
                };
            }
        }

        #endregion
    }
}
