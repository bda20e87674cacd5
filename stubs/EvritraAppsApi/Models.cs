// Stand-in for the maker's apps API library: who asks the cloud services (identity) and the registration they give.
using Newtonsoft.Json;

namespace EvritraAppsApi.Models.Identity
{
    public class UserIdentity
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("clientAgentId")]
        public string ClientAgentId { get; set; }

        [JsonProperty("apiKey")]
        public string ApiKey { get; set; }
    }
}

namespace EvritraAppsApi.Models.Register
{
    public class Registration
    {
        [JsonProperty("apiKey")]
        public string ApiKey { get; set; }

        [JsonProperty("nonce")]
        public string Nonce { get; set; }

        [JsonProperty("timestamp")]
        public string Timestamp { get; set; }
    }
}
