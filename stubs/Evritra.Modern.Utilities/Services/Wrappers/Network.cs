// Stand-in for the maker's utility library: plain HTTP calls (response headers of a HEAD request, a body as text,
// a download to a file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Evritra.Modern.Utilities.Services.Wrappers.Network
{
    public interface INetworkAgent
    {
        Task<IEnumerable<KeyValuePair<string, IEnumerable<string>>>> GetHttpResponseHeadersAsync(Uri uri);
        Task<string> GetHttpResponseAsStringAsync(Uri uri);
        Task<bool> DownloadToFileAsync(Uri uri, string path, CancellationToken cancellationToken);
    }

    public class NetworkAgent : INetworkAgent
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public async Task<IEnumerable<KeyValuePair<string, IEnumerable<string>>>> GetHttpResponseHeadersAsync(Uri uri)
        {
            using (var response = await _client.SendAsync(new HttpRequestMessage(HttpMethod.Head, uri)).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return response.Headers.Concat(response.Content.Headers).ToList();
            }
        }

        public async Task<string> GetHttpResponseAsStringAsync(Uri uri)
        {
            using (var response = await _client.GetAsync(uri).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        public async Task<bool> DownloadToFileAsync(Uri uri, string path, CancellationToken cancellationToken)
        {
            using (var response = await _client.GetAsync(uri, cancellationToken).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                    return false;
                using (var file = File.Create(path))
                    await response.Content.CopyToAsync(file).ConfigureAwait(false);
                return true;
            }
        }
    }
}
