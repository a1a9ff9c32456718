// Replacement of the fleet server for local runs: the blob storage address it hands out in the
// session (Company.ConnectionString). The app opens it with new CloudBlobClient(new Uri(...)), so
// it is the account's blob endpoint URL carrying an account SAS; the default points at Azurite.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace InTouchServer
{
    internal sealed class BlobStorage
    {
        /// <summary>Azurite's documented development account.</summary>
        private const string DevAccount = "devstoreaccount1";
        private const string DevKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";
        private const string Version = "2018-03-28";

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        private bool containersReady;

        public BlobStorage(string connection)
        {
            Connection = string.IsNullOrWhiteSpace(connection) ? DevSasUrl("http://127.0.0.1:10000/" + DevAccount) : connection;
        }

        public string Connection { get; }

        /// <summary>
        /// Creates the app's containers "customer" and "logs" once the storage answers, and puts the server's own
        /// files (blob name and content) into "customer"; an unreachable storage is tried again on the next call.
        /// </summary>
        public async Task EnsureContainersAsync(IReadOnlyDictionary<string, byte[]> files)
        {
            if (containersReady)
            {
                return;
            }

            try
            {
                var ready = true;
                foreach (var name in new[] { "customer", "logs" })
                {
                    var uri = new UriBuilder(Connection);
                    uri.Path = uri.Path.TrimEnd('/') + "/" + name;
                    uri.Query = "restype=container&" + uri.Query.TrimStart('?');
                    using var request = new HttpRequestMessage(HttpMethod.Put, uri.Uri);
                    request.Headers.Add("x-ms-version", Version);
                    using var response = await client.SendAsync(request);
                    ready &= response.IsSuccessStatusCode || response.StatusCode == System.Net.HttpStatusCode.Conflict;
                }

                foreach (var file in files)
                {
                    var uri = new UriBuilder(Connection);
                    uri.Path = uri.Path.TrimEnd('/') + "/customer/" + file.Key;
                    using var request = new HttpRequestMessage(HttpMethod.Put, uri.Uri) { Content = new ByteArrayContent(file.Value) };
                    request.Headers.Add("x-ms-version", Version);
                    request.Headers.Add("x-ms-blob-type", "BlockBlob");
                    using var response = await client.SendAsync(request);
                    ready &= response.IsSuccessStatusCode;
                }

                containersReady = ready;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
            }
        }

        /// <summary>Account SAS (blob service; service, container and object level; all rights).</summary>
        private static string DevSasUrl(string endpoint)
        {
            const string permissions = "racwdl", expiry = "2099-12-31T00:00:00Z", protocols = "https,http";
            var toSign = string.Join("\n", DevAccount, permissions, "b", "sco", string.Empty, expiry, string.Empty, protocols, Version, string.Empty);
            using var hmac = new HMACSHA256(Convert.FromBase64String(DevKey));
            var signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(toSign)));
            return $"{endpoint}?sv={Version}&ss=b&srt=sco&sp={permissions}&se={Uri.EscapeDataString(expiry)}&spr={Uri.EscapeDataString(protocols)}&sig={Uri.EscapeDataString(signature)}";
        }
    }
}
