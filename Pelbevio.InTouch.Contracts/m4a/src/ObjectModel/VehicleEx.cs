/*
 * Extension lookups over the files of a vehicle's company. The vehicle and its Company must be
 * non-null.
 */
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System.Linq;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
    public static class VehicleEx
    {
        public static IFile SignatureBackgroundFile(this IVehicle vehicle)
        {
            // Returns the first image file whose transmission has not failed, in Files order, or
            // null when no file qualifies.
            return vehicle.Company.Files.FirstOrDefault(f => f.Type == FileType.Image && f.Transmitted != TransmissionStatus.Failed);
        }

        public static IFile[] ReportFile(this IVehicle vehicle)
        {
            // Keeps only synced HTML report files and returns an empty array when there are none.
            return vehicle.Company.Files.Where(f => f.Type == FileType.ReportHtml && f.Transmitted == TransmissionStatus.Synced).ToArray();
        }
    }
}
