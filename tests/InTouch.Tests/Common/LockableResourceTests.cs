/*
 * Checks that LockableResource grants one lock per name. A second Lock on a held name returns
 * false, other names are independent, Release frees one name and ReleaseAll frees every name.
 */
using Pelbevio.Mobile.Common.Utils;
using Xunit;

namespace InTouch.Tests.Common
{
    public class LockableResourceTests
    {
        [Fact]
        public void ASecondLockOfOneNameIsRefusedUntilReleased()
        {
            try
            {
                Assert.True(LockableResource.Lock("BackAsync"));
                Assert.False(LockableResource.Lock("BackAsync"));
                Assert.True(LockableResource.Lock("TourAsync"));
                LockableResource.Release("BackAsync");
                Assert.True(LockableResource.Lock("BackAsync"));
                LockableResource.ReleaseAll();
                Assert.False(LockableResource.IsLocked("TourAsync"));
            }
            finally
            {
                // The locks are process-wide, so they are released again here, whatever failed.
                LockableResource.ReleaseAll();
            }
        }
    }
}
