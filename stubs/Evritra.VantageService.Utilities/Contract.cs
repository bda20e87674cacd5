// Stand-in for the maker's service utility library: the JSON envelopes of a request to the host service and its answer.
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.VantageService.Utilities.Contract
{
    public class Request : Serialization<Request>
    {
        [JsonProperty("contract")]
        public string Contract { get; set; }

        [JsonProperty("command")]
        public string Command { get; set; }

        [JsonProperty("payload")]
        public string Payload { get; set; }
    }

    public class Response : Serialization<Response>
    {
        [JsonProperty("errorCode")]
        public int ErrorCode { get; set; }

        [JsonProperty("errorDesc")]
        public string ErrorDesc { get; set; }

        [JsonProperty("payload")]
        public string Payload { get; set; }
    }
}

namespace Evritra.VantageService.Utilities.EventHub.EventArgs
{
    /// <summary>An event fired through the host's event hub: its name and its arguments (JSON).</summary>
    public class Event : Serialization<Event>
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("eventArgs")]
        public string EventArgs { get; set; }
    }
}
