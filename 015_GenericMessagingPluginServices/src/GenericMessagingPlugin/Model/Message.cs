/*
 * JSON model of a single message, as carried inside campaign and CMS digests. Besides identity and
 * revision fields, it holds targeting data (category, association, app user model ID, package
 * family name), a template name and template data, display window dates and two rule blocks.
 * Dates, priority, format version and even RequestRequired are plain strings, so any parsing is
 * left to consumers; only Id is typed as a Guid and AudienceTest as a bool.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace GenericMessagingPlugin.Model
{
    public class Message : Serialization<Message>
    {
        /// <summary>
        /// Typed as Guid, so deserialization fails if the Id text is not a valid Guid.
        /// </summary>
        [JsonProperty("Id")]
        public Guid Id { get; set; }

        [JsonProperty("Title")]
        public String Title { get; set; }

        [JsonProperty("LastModified")]
        public String LastModified { get; set; }

        [JsonProperty("Revision")]
        public string Revision { get; set; }

        [JsonProperty("Priority")]
        public String Priority { get; set; }

        [JsonProperty("Category")]
        public string Category { get; set; }

        [JsonProperty("Association")]
        public string Association { get; set; }

        [JsonProperty("DateCreated")]
        public string DateCreated { get; set; }

        [JsonProperty("DateLastUpdated")]
        public string DateLastUpdated { get; set; }

        [JsonProperty("FormatVersion")]
        public string FormatVersion { get; set; }

        [JsonProperty("RequestRequired")]
        public string RequestRequired { get; set; }

        [JsonProperty("MessageType")]
        public String MessageType { get; set; }

        /// <summary>
        /// Stored under the JSON key "Aumid", and PackageFamilyName below under "Pfn".
        /// </summary>
        [JsonProperty("Aumid")]
        public string AppUserModelId { get; set; }

        [JsonProperty("Pfn")]
        public string PackageFamilyName { get; set; }

        [JsonProperty("TemplateName")]
        public string TemplateName { get; set; }

        [JsonProperty("Timespan")]
        public string Timespan { get; set; }

        [JsonProperty("TemplateData")]
        public string TemplateData { get; set; }

        /// <summary>
        /// Both rule blocks stay as raw JTokens, so any JSON shape is accepted here and interpreted
        /// elsewhere.
        /// </summary>
        [JsonProperty("CommonRules")]
        public JToken CommonRules { get; set; }

        [JsonProperty("SmartMessageRules")]
        public JToken SmartMessageRules { get; set; }

        [JsonProperty("DisplayStartDate")]
        public String DisplayStartDate { get; set; }

        [JsonProperty("DisplayEndDate")]
        public string DisplayEndDate { get; set; }

        /// <summary>
        /// Defaults to false when the key is absent.
        /// </summary>
        [JsonProperty("AudienceTest")]
        public bool AudienceTest { get; set; }
    }
}
