/*
 * Exposes the configuration, looks up station configurations by StationType or by a nullable long,
 * and looks up checklists by number.
 */
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	using InTouchService.Contracts;

    public interface IConfigurationProvider
	{
		IInTouchConfiguration Configuration { get; }

		IStationConfiguration GetStationConfiguration( StationType stationType );

        IStationConfiguration GetStationConfiguration(long? stationType);

        IChecklist GetChecklistByNumber(long number);
	}
}
