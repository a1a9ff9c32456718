/*
 * Extends IReportValue with a PDF field name, picture position and top alignment, default value
 * sources and EnumerateBy.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	public interface IReportField : IReportValue
	{
		string PdfFieldName { get; }

		int PicturePositionX { get; }

		int PicturePositionY { get; }

		string[] DefaultValueSource { get; }

		bool PictureAllignedTop { get; }

		string EnumerateBy { get; }
	}
}
