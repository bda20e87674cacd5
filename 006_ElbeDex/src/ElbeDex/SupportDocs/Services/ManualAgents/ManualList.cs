/*
 * Data shapes for a manual listing read with Newtonsoft.Json: ManualList wraps an array of Manual
 * summaries, and ManualDetail holds the full record of one entry.
 */
using Newtonsoft.Json;

namespace ElbeDex.SupportDocs.Services.ManualAgents
{
    /// <summary>
    /// User guide entry
    /// </summary>
    public class Manual
    {
        /// <summary>
        /// JsonProperty fixes the JSON name, so renaming the C# field does not change what is read
        /// or written.
        /// </summary>
        [JsonProperty("ID")]
        public string Id;

        [JsonProperty("Type")]
        public string Type;

        /// <summary>
        /// Dates are kept as strings; nothing here parses them.
        /// </summary>
        [JsonProperty("Released")]
        public string Released;

        [JsonProperty("Updated")]
        public string Updated;
    }

    /// <summary>
    /// User guide detail model
    /// </summary>
    class ManualDetail
    {
        [JsonProperty("ID")]
        public string Id;

        [JsonProperty("Type")]
        public string Type;

        [JsonProperty("Released")]
        public string Released;

        [JsonProperty("Updated")]
        public string Updated;

        [JsonProperty("OperatingSystems")]
        public string[] OperatingSystems;

        [JsonProperty("Categories")]
        public string[] Categories;

        [JsonProperty("Title")]
        public string Title;

        [JsonProperty("Summary")]
        public string Summary;

        [JsonProperty("Body")]
        public string Body;

        [JsonProperty("Version")]
        public string Version;

        /// <summary>
        /// Size, like Version, is kept as text rather than as a number.
        /// </summary>
        [JsonProperty("Size")]
        public string Size;

        [JsonProperty("FileType")]
        public string FileType;

        [JsonProperty("URL")]
        public string URL;
    }

    /// <summary>
    /// User guide list model
    /// </summary>
    public class ManualList
    {
        /// <summary>
        /// Without JsonProperty, Newtonsoft uses the property name "Manuals" for this array.
        /// </summary>
        public Manual[] Manuals { get; set; }
    }
}
