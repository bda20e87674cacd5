/*
 * JSON model of a message digest split into a Header and a Payload. The header carries "alg" and
 * "typ". The payload carries the JWT-style claims nbf, exp, iat, iss and aud as strings, the
 * messages under "Results", and a metadata block with a token, a count and a hash of revisions.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace GenericMessagingPlugin.Model
{
    public class CmsDigestHeader : Serialization<CmsDigestHeader>
    {
        [JsonProperty("alg")]
        public string Algorithm { get; set; }

        [JsonProperty("typ")]
        public string Type { get; set; }
    }
    public class CmsDigestMetadata : Serialization<CmsDigestMetadata>
    {
        [JsonProperty("Token")]
        public string Token { get; set; }

        [JsonProperty("Count")]
        public int Count { get; set; }

        [JsonProperty("HashOfRevisions")]
        public string HashOfRevisions { get; set; }
    }
    public class CmsDigestPayload : Serialization<CmsDigestPayload>
    {
        /// <summary>
        /// The time claims are kept as raw strings; this model does no date parsing or expiry
        /// checking.
        /// </summary>
        [JsonProperty("nbf")]
        public string NotBefore { get; set; }

        [JsonProperty("exp")]
        public string Expiration { get; set; }

        [JsonProperty("iat")]
        public string IssuedAt { get; set; }

        [JsonProperty("iss")]
        public string Issuer { get; set; }

        [JsonProperty("aud")]
        public string Audience { get; set; }

        /// <summary>
        /// The message array is read from the key "Results".
        /// </summary>
        [JsonProperty("Results")]
        public Message [] Messages { get; set; }

        [JsonProperty("Metadata")]
        public CmsDigestMetadata Metadata { get; set; }
    }
    public class CmsMessageDigest : Serialization<CmsMessageDigest>
    {
        [JsonProperty("Header")]
        public CmsDigestHeader Header { get; set; }

        [JsonProperty("Payload")]
        public CmsDigestPayload Payload { get; set; }
    }
}
