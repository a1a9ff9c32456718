/*
 * Checks IsVisible on nine StationStatus values: the five steps of a stop's sequence are visible
 * and the four side statuses are not. Each assertion carries the status name, so a failure shows
 * which one.
 */
using Pelbevio.InTouch.InTouchService.Contracts;
using Xunit;

namespace InTouch.Tests.Enums
{
    public class StationStatusTests
    {
        // TourDataRepository stores a status on the stop only when it is visible.
        [Fact]
        public void StepsTheStopDetailsSetAreVisibleSideStatusesAreNot()
        {
            foreach (var status in new[] { StationStatus.Arrived, StationStatus.Working, StationStatus.WorkFinished, StationStatus.Departed, StationStatus.Untouched })
            {
                Assert.True(status.IsVisible(), status.ToString());
            }

            foreach (var status in new[] { StationStatus.Error, StationStatus.ChecklistDone, StationStatus.Confirmed, StationStatus.PositionInfo })
            {
                Assert.False(status.IsVisible(), status.ToString());
            }
        }
    }
}
