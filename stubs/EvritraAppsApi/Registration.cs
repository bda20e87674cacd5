// Stand-in for the maker's apps API library: registers this device with a cloud service. The registration is
// a POST of the identity (JSON) to "<service>/upe/registration/v1/devices", answered by a Registration (JSON);
// it is kept for this process until it is replaced.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using EvritraAppsApi.Models.Identity;
using EvritraAppsApi.Models.Register;
using EvritraAppsApi.Utilities;
using Newtonsoft.Json;

namespace EvritraAppsApi.Services
{
    public abstract class RegistrationAgentBase
    {
        private Registration _cached;

        protected abstract string RegistrationPath { get; }

        public Registration GetCachedDetails()
        {
            return _cached;
        }

        public void SaveCachedDetails(Registration registration)
        {
            _cached = registration;
        }

        public async Task<Registration> RegisterDeviceAsync(UserIdentity identity, Uri serviceUrl, string userAgent, IEnumerable<string> publicKeys)
        {
            using (var client = PinnedHttp.CreateClient(publicKeys))
            {
                var request = new HttpRequestMessage(HttpMethod.Post, new Uri(serviceUrl, RegistrationPath))
                {
                    Content = new StringContent(JsonConvert.SerializeObject(identity), Encoding.UTF8, "application/json")
                };
                request.Headers.TryAddWithoutValidation("User-Agent", userAgent);
                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    var registration = JsonConvert.DeserializeObject<Registration>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                    SaveCachedDetails(registration);
                    return registration;
                }
            }
        }
    }
}

namespace EvritraAppsApi.Services.UPE
{
    public class RegistrationAgent : RegistrationAgentBase
    {
        protected override string RegistrationPath => "upe/registration/v1/devices";
    }
}
