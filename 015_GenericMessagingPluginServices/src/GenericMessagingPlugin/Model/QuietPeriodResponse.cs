/*
 * JSON reply holding one flag, "isQuietPeriod", which stays false when the key is absent.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace GenericMessagingPlugin.Model
{
    public class QuietPeriodResponse : Serialization<QuietPeriodResponse>
    {

        [JsonProperty("isQuietPeriod")]
        public bool IsQuietPeriod { get; set; }

    }
}
