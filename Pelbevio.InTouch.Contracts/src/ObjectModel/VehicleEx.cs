/*
 * Filters the vehicle's company files by type, keeping only those ready to receive.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System.Linq;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
	public static class VehicleEx
	{
		/// <summary>
		/// Returns the first match or null; a null vehicle or company throws
		/// NullReferenceException.
		/// </summary>
		public static IFile SignatureBackgroundFile(this IVehicle vehicle)
		{
			return vehicle
				.Company
				.Files
				.FirstOrDefault(f => f.Type == InTouchService.Contracts.FileType.SIGNATURE_BACKGROUND_JPEG
				&& f.Transmitted == InTouchService.Contracts.TransmissionStatus.ReadyToReceive);
		}

		/// <summary>
		/// Returns every match as an array, which is empty if nothing matches.
		/// </summary>
		public static IFile[] ReportFile(this IVehicle vehicle)
		{
			return vehicle
				.Company
				.Files
				.Where(f => f.Type == InTouchService.Contracts.FileType.MESSAGE
				&& f.Transmitted == InTouchService.Contracts.TransmissionStatus.ReadyToReceive)
				.ToArray();
		}
	}
}
