/*
 * Sets company addresses on the WCF client factory and checks which address it keeps.
 */
using Pelbevio.InTouch.Common.WcfMobileService;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using Xunit;

namespace M4A.Tests.Common
{
    /// <summary>
    /// The server address of the WCF client (003 MobileServiceFactory): a company's address must be of the
    /// service version the app speaks.
    /// </summary>
    public class MobileServiceFactoryTests
    {
        /// <summary>
        /// Gives the factory a logger for each type it asks for.
        /// </summary>
        private sealed class LoggerProvider : ILoggerProvider
        {
            public ILog GetLogger<T>() => LogManager.GetLogger(typeof(T));
        }

        /// <summary>
        /// In order, the cases fill the {0} placeholder with the expected version segment, drop a
        /// trailing /Binary, and replace an address of another version with the default host.
        /// </summary>
        [Theory]
        [InlineData("https://company.example/intouchMobileWcf{0}/MobileService.svc", "https://company.example/intouchMobileWcf257_1/MobileService.svc")]
        [InlineData("https://company.example/intouchMobileWcf257_1/MobileService.svc/Binary", "https://company.example/intouchMobileWcf257_1/MobileService.svc")]
        [InlineData("https://company.example/intouchMobileWcf200/MobileService.svc", "https://mobileservice.example/intouchMobileWcf257_1/MobileService.svc")]
        public void A_company_address_of_another_service_version_falls_back_to_the_default(string url, string expected)
        {
            var factory = new MobileServiceFactory(null, new LoggerProvider()) { WebServiceUrl = url };

            Assert.Equal(expected, factory.WebServiceUrl);
        }
    }
}
