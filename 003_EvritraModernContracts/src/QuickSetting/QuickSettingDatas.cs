namespace Evritra.Modern.Contracts.QuickSetting
{
    using System.Xml.Serialization;

    /// <summary>
    /// This class defines the contact message sent for the status request.
    /// </summary>
    [XmlRoot(ElementName = "QuickSettingStatusRequest")]
    public sealed class QuickSettingStatusRequest
    {
        /// <summary>
        /// Gets or sets the caller.
        /// </summary>
        [XmlElement("Caller")]
        public string Caller { get; set; }

        /// <summary>
        /// Gets or sets the feature name.
        /// </summary>
        [XmlElement("FeatureName")]
        public string FeatureName { get; set; }
    }

    /// <summary>
    /// This class defines the contact message sent for the status response.
    /// </summary>
    [XmlRoot(ElementName = "QuickSettingStatus")]
    public sealed class QuickSettingStatus
    {
        /// <summary>
        /// Gets or sets the feature name.
        /// </summary>
        [XmlElement("FeatureName")]
        public string FeatureName { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [XmlElement("Status")]
        public int Status { get; set; }
    }

    /// <summary>
    /// This class defines the contact message sent for the status set request.
    /// </summary>
    [XmlRoot(ElementName = "QuickSettingSetStatusRequest")]
    public sealed class QuickSettingSetStatusRequest
    {
        /// <summary>
        /// Gets or sets the caller.
        /// </summary>
        [XmlElement("Caller")]
        public string Caller { get; set; }

        /// <summary>
        /// Gets or sets the feature name.
        /// </summary>
        [XmlElement("FeatureName")]
        public string FeatureName { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [XmlElement("Status")]
        public int Status { get; set; }
    }
}
