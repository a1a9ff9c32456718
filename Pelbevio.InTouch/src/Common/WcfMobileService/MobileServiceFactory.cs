/*
 * Builds and caches one WCF client wrapper for the mobile service, and rebuilds it lazily after
 * the endpoint URL changes. SetWebServiceUrl normalizes any URL it is given: it falls back to the
 * default pattern and fills in the version. It then clears the cached client under the same lock
 * GetWebservice uses to create one. CreateCustomBinding picks the binding from the URL: a
 * binary-encoded custom binding for URLs ending in GZip, Deflate or Binary, and a basic HTTP
 * binding otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace Pelbevio.InTouch.Common.WcfMobileService
{
    class MobileServiceFactory : IMobileServiceFactory
    {
        private const string Version = "257_1";
        private const string DefaultWebServiceUrl = "https://mobileservice.example/intouchMobileWcf{0}/MobileService.svc";

        private readonly ILog log;
        private readonly object locker = new object();
        /// <summary>
        /// Volatile, and reset to null whenever the URL changes, so the next GetWebservice call
        /// builds a client for the new URL.
        /// </summary>
        private volatile IMobileServiceEx webService = null;
        private string webServiceUrl;
        private readonly IApplicationInfoProvider appInfoProvider;

        public MobileServiceFactory(IApplicationInfoProvider appInfoProvider, ILoggerProvider logProvider)
        {
            this.appInfoProvider = appInfoProvider;
            // The logger must exist before SetWebServiceUrl runs, because that method logs the
            // resolved URL.
            this.log = logProvider.GetLogger<MobileServiceFactory>();
            SetWebServiceUrl(DefaultWebServiceUrl);
        }

        public string WebServiceUrl
        {
            get { return webServiceUrl; }
            set { SetWebServiceUrl(value); }
        }

        public IMobileServiceEx GetWebservice()
        {
            lock (locker)
            {
                if (webService == null)
                {
                    // Read once so the binding and the endpoint use the same URL. A null app info
                    // provider passes a null task factory.
                    var url = webServiceUrl;
                    webService = new MobileServiceWrapper(CreateCustomBinding(url), new EndpointAddress(url), appInfoProvider?.GetCommunicationTaskFactory(), log);                    
                }

                return webService;
            }
        }

        private void SetWebServiceUrl(string url)
        {
            // Null falls back to the default only on first use. Once a URL is set, a later null is
            // ignored below and the current URL stays.
            if (url == null && webServiceUrl == null)
                url = DefaultWebServiceUrl;

            // A URL that contains neither the current version, nor Devel, nor a version
            // placeholder is replaced by the default pattern.
            if (url != null && !url.Contains(Version) && !url.Contains("Devel") && !url.Contains("{0}"))
                url = DefaultWebServiceUrl;

            if (!string.IsNullOrWhiteSpace(url))
            {
                if (url.Contains("{0}"))
                    url = string.Format(url, Version);

                if (url.EndsWith("/Binary")) // For compatibility reasons we remove it as we don't need it anymore
                    url = url.Substring(0, url.Length - "/Binary".Length);
            }

            // Only a real change resets the cached client, so setting the same URL again keeps the
            // existing one.
            if (url != null && webServiceUrl != url)
            {
                this.log.DebugFormat("SetWebServiceUrl {0}", url);
                lock (locker)
                {
                    webServiceUrl = url;
                    webService = null;
                }
            }
        }

        private static Binding CreateCustomBinding(string url)
        {
            // The transport is chosen by scheme; both variants stream with the largest buffer and
            // message sizes.
            var elements = new List<BindingElement>();

            // create the connection                    
            var transport = url.StartsWith("https") 
                ? new HttpsTransportBindingElement()
                    {
                        MaxBufferSize = int.MaxValue,
                        MaxReceivedMessageSize = 2147483647L,
                        TransferMode = TransferMode.Streamed
                    } as HttpTransportBindingElement
                :  new HttpTransportBindingElement()
                    {
                        MaxBufferSize = int.MaxValue,
                        MaxReceivedMessageSize = 2147483647L,
                        TransferMode = TransferMode.Streamed
                    } as HttpTransportBindingElement;

            // The encoder's compression is set from the URL suffix below, and its reader quotas
            // are at their maximum.
            var binaryEncode = new BinaryMessageEncodingBindingElement
            {
                ReaderQuotas = XmlDictionaryReaderQuotas.Max,                
            };

            if (url.EndsWith("Binary")) // Raw and no compression
            {

            }
            else if (url.EndsWith("GZip"))
            {
                binaryEncode.CompressionFormat = System.ServiceModel.Channels.CompressionFormat.GZip;
            }
            else if (url.EndsWith("Deflate"))
            {
                binaryEncode.CompressionFormat = System.ServiceModel.Channels.CompressionFormat.Deflate;
            }
            else
            {
                // Any other suffix gets a text-encoded basic HTTP binding, and the transport and
                // encoder built above go unused.
                var basicHttpBinding = new BasicHttpBinding 
                {
                    MaxBufferPoolSize = 2147483647L,
                    MaxBufferSize = int.MaxValue,
                    MaxReceivedMessageSize = 2147483647L,
                    ReaderQuotas = XmlDictionaryReaderQuotas.Max,
                };

                if (url.StartsWith("https"))
                {
                    // A basic HTTP binding needs transport security to accept an https address.
                    basicHttpBinding.Security.Mode = BasicHttpSecurityMode.Transport;
                }

                return basicHttpBinding;
            }

            // Plain, gzip or deflate        
            elements.Add(binaryEncode);
            // WCF expects the transport as the last element, after the encoder.
            elements.Add(transport);

            var custom = new CustomBinding(elements)
                {
                    Name = "SampleBinding",
                    Namespace = "http://tempuri.org/bindings",
                };

            // The one-minute open, send and receive timeouts apply only to the custom binding; the
            // basic HTTP binding keeps its defaults.
            custom.SendTimeout = custom.ReceiveTimeout = custom.OpenTimeout = TimeSpan.FromMinutes(1);

            return custom;
        }
    }
}
