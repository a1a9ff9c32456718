/*
 * Answers configuration lookups by reading the repository's current configuration on each call and
 * forwarding to it; every lookup returns null while no configuration is loaded.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    internal class ConfigurationProvider : IConfigurationProvider
    {
        private readonly IDataRepository dataRepository;

        public ConfigurationProvider(IDataRepository dataRepository)
        {
            this.dataRepository = dataRepository;
        }

        public IInTouchConfiguration Configuration => this.dataRepository.Configuration;

        public IStationConfiguration GetStationConfiguration(StationType stationType)
        {
            // The StationType enum is cast to long, so both overloads reach the same lookup.
            return this.Configuration?.GetStationConfiguration((long)stationType);
        }

        public IStationConfiguration GetStationConfiguration(long? stationType)
        {
            return this.Configuration?.GetStationConfiguration(stationType);
        }

        public IChecklist GetChecklistByNumber(long number)
        {
            return this.Configuration?.GetChecklistByNumber(number);
        }
    }
}
