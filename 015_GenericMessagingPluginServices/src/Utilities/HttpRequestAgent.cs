using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using EvritraAppsApi.Utilities;

namespace GenericMessagingPlugin.Utilities
{
    public interface IHttpRequestAgent
    {
        void RegisterPublicKeys(IEnumerable<string> publicKeys);
        Task<Tuple<string, HttpResponseMessage>> SecureSendHttpRequestAsync(string method, Uri url, string body, Dictionary<string, string> headers, string userAgent);
    }

    /// <summary>Sends HTTP requests to the cloud services; a TLS server is accepted only with one of the registered public keys.</summary>
    public class HttpRequestAgent : IHttpRequestAgent
    {
        private IEnumerable<string> _publicKeys = new List<string>();

        public void RegisterPublicKeys(IEnumerable<string> publicKeys)
        {
            _publicKeys = publicKeys ?? new List<string>();
        }

        public async Task<Tuple<string, HttpResponseMessage>> SecureSendHttpRequestAsync(string method, Uri url, string body, Dictionary<string, string> headers, string userAgent)
        {
            using (var client = PinnedHttp.CreateClient(_publicKeys))
            {
                var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null)
                    request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                foreach (var header in headers ?? new Dictionary<string, string>())
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                request.Headers.TryAddWithoutValidation("User-Agent", userAgent);
                var response = await client.SendAsync(request).ConfigureAwait(false);
                return Tuple.Create(await response.Content.ReadAsStringAsync().ConfigureAwait(false), response);
            }
        }
    }
}
