/*
 * Builds storage paths for uploaded files and decides whether a file should be fetched
 * automatically. Each path nests company id and name, vehicle id or login, file type and today's
 * local date. The filename gets a fresh GUID prefix, so two calls for the same file give different
 * paths.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts
{
    public static class FileExtensions
    {
        private const int AutoSyncRangeInDays = 7;

        public static string GetExternalUrl(ICompany company, string vehicleId, FileType type, string filename)
        {
            return $"{company.CompanyId} {company.Name}/{vehicleId}/{type}/{DateTime.Today:yyyy_MM_dd}/{Guid.NewGuid()}_{filename}";
        }

        public static string GetExternalUrl(IVehicle vehicle, FileType type, string filename)
        {
            return $"{vehicle.Company.CompanyId} {vehicle.Company.Name}/{vehicle.Login}/{type}/{DateTime.Today:yyyy_MM_dd}/{Guid.NewGuid()}_{filename}";
        }

        public static string GetExternalUrl(this IFile file, IVehicle vehicle)
        {
            return FileExtensions.GetExternalUrl(vehicle, file.Type, file.FileName);
        }

        public static bool IsAutoSyncEnabled(this IFile file)
        {
            if (file == null)
            {
                return false;
            }

            var isInLastWeek = file.LastChangeTimestamp >= DateTime.UtcNow.AddDays(-AutoSyncRangeInDays);
            // A file qualifies only while it waits for download. Files changed within the last
            // seven days qualify, and General and CustomSignatureBackground files qualify at any
            // age.
            return file.Transmitted == TransmissionStatus.ToDownload && (isInLastWeek || file.Type == FileType.General || file.Type == FileType.CustomSignatureBackground);
        }
    }
}
