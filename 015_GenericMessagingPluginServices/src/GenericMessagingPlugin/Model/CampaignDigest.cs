/*
 * JSON shapes for campaign data, mapped with Newtonsoft attributes. A CampaignDigest holds
 * free-form metadata and an array of Campaign, and each Campaign carries Message items. A
 * CampaignChannel groups messages with an id, a name and a type. A CampaignRequest carries a user
 * identity, a channel name and a CampaignContext of targeting attributes such as language and
 * brand. Every type derives from Serialization of itself.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GenericMessagingPlugin.Model
{
    public class Campaign : Serialization<Campaign>
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Messages are read from the JSON key "Features", not "Messages".
        /// </summary>
        [JsonProperty("Features")]
        public Message[] Messages { get; set; }
    }

    /// <summary>
    /// Unlike Campaign, a channel keeps its messages under the "Messages" key, next to a Type
    /// string.
    /// </summary>
    public class CampaignChannel : Serialization<CampaignChannel>
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Type")]
        public string Type { get; set; }

        [JsonProperty("Messages")]
        public Message [] Messages { get; set; }
    }

    public class CampaignDigest : Serialization<CampaignDigest>
    {
        /// <summary>
        /// Kept as a raw JObject, so any metadata shape is accepted without a typed model.
        /// </summary>
        [JsonProperty("metadata")]
        public JObject MetaData { get; set; }

        [JsonProperty("results")]
        public Campaign [] Campaigns { get; set; }
    }

    public class CampaignRequest : Serialization<CampaignRequest>
    {
        [JsonProperty("identity")]
        public EvritraAppsApi.Models.Identity.UserIdentity Identity { get; set; }

        [JsonProperty("channel")]
        public string Channel { get; set; }

        [JsonProperty("context")]
        public CampaignContext Context { get; set; }
    }
    public class CampaignContext : Serialization<CampaignContext>
    {
        /// <summary>
        /// Only "lang" is lower-case here; the other keys are written with exactly the capitalised
        /// spellings shown.
        /// </summary>
        [JsonProperty("lang")]
        public string Language { get; set; }

        [JsonProperty("Brand")]
        public string Brand { get; set; }

        [JsonProperty("GEO")]
        public string GEO { get; set; }

        [JsonProperty("Family")]
        public string Family { get; set; }

        [JsonProperty("MTM")]
        public string MTM { get; set; }

        [JsonProperty("OEM")]
        public string OEM { get; set; }

        [JsonProperty("Segment")]
        public string Segment { get; set; }

        [JsonProperty("SmbRole")]
        public string SmbRole { get; set; }

        [JsonProperty("EnclosureType")]
        public string EnclosureType { get; set; }
    }
}
