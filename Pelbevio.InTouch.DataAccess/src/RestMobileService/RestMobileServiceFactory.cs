/*
 * Creates and caches the REST mobile-service client and owns the service URL it uses. The URL is
 * loaded from AppPreferences at construction and normalized by the WebServiceUrl setter. A changed
 * URL is saved back and drops the cached client, and the WebService getter then builds a new
 * RestMobileServiceClient from the current URL on its next call. Both paths take the same lock, so
 * a URL change and the creation of a client cannot interleave.
 */
using System;
using System.Net.Http.Headers;
using Pelbevio.Mobile.Common;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.RestMobileService
{
    internal class RestMobileServiceFactory : IMobileServiceFactory
    {
        public const string Version = "v1";
        /// <summary>
        /// Format item in a stored URL that the setter replaces with Version, so ".../api/{0}"
        /// becomes ".../api/v1".
        /// </summary>
        public const string VersionPlaceholder = "{0}";
        /// <summary>
        /// Filled by RestMobileServiceClient.CreateSessionAwareRoute with company id, vehicle login
        /// and session id, in that order.
        /// </summary>
        public const string SessionAwareRoute = "companies/{0}/vehicles/{1}/sessions/{2}";
        /// <summary>
        /// Seconds, applied as each client's HttpClient.Timeout.
        /// </summary>
        public const int DefaultTimeout = 120;

        /// <summary>
        /// Preference key under which the chosen URL is persisted.
        /// </summary>
        private const string WebServiceUrlPreferenceKey = "19FDB406-5D7F7A1A-E43D-4B8C-A8D9-82BA970F4F71";

        private static readonly ILog log = LogManager.GetLogger<RestMobileServiceFactory>();

        public static readonly string DefaultWebServiceUrl = $"https://intouchdefaultservice.example/api/{VersionPlaceholder}";

        private readonly IDataAccessContext dataAccessContext;
        
        /// <summary>
        /// Volatile because the WebServiceUrl getter reads these fields without taking the lock.
        /// </summary>
        private volatile IMobileService webService;
        private volatile string webServiceUrl;
        private readonly object locker = new object();

        public RestMobileServiceFactory(IDataAccessContext dataAccessContext)
        {
            this.dataAccessContext = dataAccessContext;

            // Goes through the setter, so the stored value is normalized; because the field starts
            // null, any non-blank result is also saved back.
            this.WebServiceUrl = AppPreferences.Get(WebServiceUrlPreferenceKey, DefaultWebServiceUrl);
        }

        public string WebServiceUrl
        {
            get 
            { 
                return this.webServiceUrl; 
            }

            set
            {
                lock (locker)
                {
                    var webServiceUrl = string.Empty;

                    var previousValueIsDefaultUrl = string.IsNullOrWhiteSpace(value) && string.IsNullOrWhiteSpace(this.webServiceUrl) || value?.ToLower().Contains("svc") == true || this.webServiceUrl?.ToLower().Contains("svc") == true;
                    if (previousValueIsDefaultUrl)
                    {
                        webServiceUrl = DefaultWebServiceUrl;
                    }

                    // Otherwise a non-blank value is used. A blank value while a URL is already
                    // set leaves the local empty, so the URL stays unchanged.
                    if (string.IsNullOrWhiteSpace(webServiceUrl) && !string.IsNullOrWhiteSpace(value))
                    {
                        webServiceUrl = value;
                    }

                    webServiceUrl = webServiceUrl?.Trim();
                    if (webServiceUrl?.Contains(VersionPlaceholder) == true)
                    {
                        // string.Format replaces "{0}" with "v1"; other brace pairs in the URL
                        // would also be treated as format items.
                        webServiceUrl = string.Format(webServiceUrl, Version);
                    }

                    log.Debug($"SetWebServiceUrl {webServiceUrl}");

                    // Only a real change is persisted. Disposing and clearing the cached client
                    // makes the next WebService access build one for the new URL.
                    if (!string.IsNullOrWhiteSpace(webServiceUrl) && webServiceUrl != this.webServiceUrl)
                    {
                        AppPreferences.Save(WebServiceUrlPreferenceKey, webServiceUrl);
                        this.webServiceUrl = webServiceUrl;

                        ((IDisposable)this.webService)?.Dispose();
                        this.webService = null;
                    }
                }
            }
        }

        public IMobileService WebService
        {
            get
            {
                lock (locker)
                {
                    if (this.webService != null) return this.webService;

                    // The client receives the normalized URL, which it parses into a Uri in its
                    // constructor.
                    return this.webService = new RestMobileServiceClient(WebServiceUrl, dataAccessContext);
                }
            }
        }
    }
}
