/*
 * Runs the data layer on TestPlatform's temp folder to check what survives a restart, plus two
 * helpers. Sessions and queued stop statuses are written through the resolved repositories.
 * RestartAppAsync then resets the container and builds a new one on the same folder, so anything
 * read back has to come from disk. The checklist test evaluates condition strings against a
 * storage of answers, and the link test builds and parses app link URIs without any container.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.DataAccess.Communication;
using Pelbevio.InTouch.InTouchService.Contracts;
using Xunit;

namespace InTouch.Tests.Data
{
    public class DataLayerTests
    {
        [Fact]
        public async Task TheSessionIsReadBackFromOfflineJsonAfterARestart()
        {
            using var platform = new TestPlatform();
            await platform.StartAppAsync();
            var session = TestPlatform.SeedSession();
            await platform.Resolve<IDatabase>().UpdateSessionAsync(session);
            // The session is already in offline.json under the private folder before any restart.
            Assert.True(File.Exists(Path.Combine(platform.PrivateApplicationDir, "offline.json")));

            await platform.RestartAppAsync();

            var restored = platform.Resolve<IDataRepository>().VehicleSession;
            // These reads go to the new container's repository and context, which have only the
            // file to restore from.
            Assert.Equal(session.SessionId, restored.SessionId);
            // Tours are compared by id and in order.
            Assert.Equal(session.Vehicle.Tours.Select(t => t.Id), restored.Vehicle.Tours.Select(t => t.Id));
            Assert.Equal(session.SessionId, platform.Resolve<IDataAccessContext>().SessionId);
        }

        [Fact]
        public async Task AStopStatusQueuedForUploadSurvivesARestart()
        {
            using var platform = new TestPlatform();
            await platform.StartAppAsync();
            await platform.Resolve<IDatabase>().UpdateSessionAsync(TestPlatform.SeedSession());
            var station = platform.Resolve<ITourDataRepository>().AccessTourData().First().Stations.First();

            await platform.Resolve<ITourDataRepository>().SetStationStatusAsync(station, StationStatus.Arrived, null, false, false);
            await platform.RestartAppAsync();

            // Assert.Single requires exactly one queued entry after the restart, and its Sent flag
            // is still false.
            var queued = Assert.Single(platform.Resolve<IDatabase>().StationSet);
            Assert.Equal((station.Id, StationStatus.Arrived, false), (queued.StationId, queued.Status, queued.Sent));
        }

        [Fact]
        public async Task AChecklistConditionIsEvaluatedOnTheAnswers()
        {
            using var platform = new TestPlatform();
            await platform.StartAppAsync();
            // The checklist comes from the seed session directly, so the helper works on the
            // checklist object and not on stored data.
            var checklist = TestPlatform.SeedSession().Vehicle.Configuration.GetChecklistByNumber(10);
            var helper = platform.Resolve<ICheckListHelper>();
            var storage = helper.GetNewChecklistStorage(checklist);
            var remarksCondition = checklist.Items.Single(i => i.Matchcode == "REMARKS").Condition;

            // Answers are stored under item keys while conditions name matchcodes; the assertions
            // below show that 101 answers TYRES and 103 answers REMARKS.
            storage.PutBool("101", true);
            storage.PutInt("102", 120000);
            Assert.False(helper.Evaluate(storage, null, remarksCondition));
            // REMARKS has no answer yet, so Is Null holds, and 101 set to true makes [TYRES] =
            // True hold.
            Assert.True(helper.Evaluate(storage, null, "[REMARKS] Is Null And [TYRES] = True"));

            storage.PutBool("101", false);
            storage.PutString("103", "driver's note");
            Assert.True(helper.Evaluate(storage, null, remarksCondition));
            // The doubled quote inside the literal stands for one apostrophe, so it matches the
            // stored answer.
            Assert.True(helper.Evaluate(storage, null, "Not IsNullOrEmpty([REMARKS]) And [REMARKS] = 'driver''s note'"));
            // An unknown matchcode evaluates to false instead of throwing.
            Assert.False(helper.Evaluate(storage, null, "[UNKNOWN] = 1"));
        }

        [Fact]
        public void ATourLinkIsBuiltAndReadBack()
        {
            var external = AppLinkUriBuilder.BuildTourStopsLink(42, TourStatus.Started, false);
            var link = AppLinkUriBuilder.MakeInternal(external);

            Assert.False(AppLinkUriBuilder.IsInternal(external));
            Assert.True(AppLinkUriBuilder.IsInternal(link));
            // The host of an internal link names the navigation target, parsed here
            // case-insensitively.
            Assert.True(Enum.TryParse<InAppNavigationType>(link.Host, true, out var target) && target == InAppNavigationType.Tour);
            Assert.True(AppLinkUriBuilder.TryGetTourIdentifier(link, out var tour) && tour == 42);
            Assert.True(AppLinkUriBuilder.TryGetTourStatus(link, out var status) && status == TourStatus.Started);

            var stop = new Uri("intouch://stop?tour=42&stop=7&status=Arrived");
            Assert.True(AppLinkUriBuilder.TryGetTourStopIdentifiers(stop, out tour, out var stopId) && (tour, stopId) == (42, 7));
            Assert.True(AppLinkUriBuilder.TryGetStationStatus(stop, out var stationStatus) && stationStatus == StationStatus.Arrived);
            // A tour link has no stop part, so reading stop identifiers from it fails.
            Assert.False(AppLinkUriBuilder.TryGetTourStopIdentifiers(link, out _, out _));
        }
    }
}
