/*
 * A named report with its IReportField definitions; neither member is marked for JSON.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	public interface IInTouchReportDefinition
	{
		string Name { get; }

		IReportField[] FieldDefinitions { get; }
	}
}
