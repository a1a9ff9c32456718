/*
 * Pairs a number, held as a string, with a description for ArticlesWithNumbers and
 * PackagesWithNumbers.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	public interface IStringMap
	{
		string Number { get; }

		string Description { get; }
	}
}
