/*
 * Queues a station status through the data layer into a database in a temporary folder, then reads
 * it back through a second Database over the same folder. This shows that the row is written to
 * storage and not only kept in memory.
 */
using System;
using System.IO;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.DataAccess;
using Pelbevio.InTouch.DataAccess.Objects;
using Pelbevio.InTouch.DataStorage;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.Mobile.Contracts;
using M4A.Tests.DataAccess;
using Xunit;

namespace M4A.Tests.DataStorage
{
    /// <summary>
    /// 009's Database keeps what the driver did until it is sent: the status rows that 007 queues.
    /// </summary>
    public sealed class DatabaseTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own temporary folder, which Dispose deletes along with its contents.
        /// </summary>
        private readonly FakeMobileService device = new FakeMobileService { Folder = Directory.CreateTempSubdirectory("m4a").FullName };

        public DatabaseTests()
        {
            // Registered in the container that the Database is given.
            this.device.Services[typeof(IDataAccessContext)] = new DataAccessContext();
            this.device.Services[typeof(IApplicationInfoProvider)] = this.device;
        }

        public void Dispose() => Directory.Delete(this.device.Folder, true);

        [Fact]
        public void A_station_status_is_queued_and_read_back_after_a_restart()
        {
            var database = new Database(this.device);
            this.device.Services[typeof(IDatabase)] = database;
            var communication = new InternetCommunicationDatabaseLoggerProxy(this.device, new DataAccessContext(), this.device, this.device, this.device, database, null);

            // Tour 3, station 7, arrived, with weight "120" and the two strings W1 and W2.
            communication.SetStationStatus(new Station { Id = 7, Tour = new Tour { Id = 3 } }, StationStatus.Arrived, "120", "W1", "W2", null);

            // A new Database instance over the same folder finds exactly one queued row.
            var status = Assert.Single(new Database(this.device).StationSet);
            // The weight text "120" comes back as the number 120.
            Assert.Equal((3, 7, StationStatus.Arrived, 120, "W1", "W2"), (status.TourId, status.StationId, status.Status, status.Weight, status.Wab1, status.Wab2));
        }
    }
}
