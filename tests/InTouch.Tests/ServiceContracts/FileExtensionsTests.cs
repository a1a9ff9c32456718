/*
 * Builds File records with a chosen type, transmission status and age, and checks
 * IsAutoSyncEnabled on them. Pending documents count only when recent, general files count at any
 * age, synced files do not count, and a null file gives false.
 */
using System;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Objects;
using Xunit;

namespace InTouch.Tests.ServiceContracts
{
    public class FileExtensionsTests
    {
        private static File Make(FileType type, TransmissionStatus status, int ageInDays) => new File
        {
            Type = type,
            Transmitted = status,
            LastChangeTimestamp = DateTime.UtcNow.AddDays(-ageInDays),
        };

        [Fact]
        public void AutoSyncTakesRecentDownloadsAndGeneralFilesAtAnyAge()
        {
            Assert.True(Make(FileType.Document, TransmissionStatus.ToDownload, 1).IsAutoSyncEnabled());
            // The document age cutoff lies between 1 and 8 days.
            Assert.False(Make(FileType.Document, TransmissionStatus.ToDownload, 8).IsAutoSyncEnabled());
            Assert.True(Make(FileType.General, TransmissionStatus.ToDownload, 30).IsAutoSyncEnabled());
            Assert.False(Make(FileType.General, TransmissionStatus.Synced, 0).IsAutoSyncEnabled());
            Assert.False(((File)null).IsAutoSyncEnabled());
        }
    }
}
