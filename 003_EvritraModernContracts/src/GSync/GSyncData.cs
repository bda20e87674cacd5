namespace Evritra.Modern.Contracts.GSync
{
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "GSyncStatus", Namespace = null)]
    public sealed class GSyncStatus
    {
        public GSyncStatusSetting GSyncStatusSetting { get; set; }
    }

    /// <summary>The hybrid graphics mode: "on" or "off" (GSyncString).</summary>
    public sealed class GSyncStatusSetting
    {
        [XmlAttribute("Status")]
        public string Status { get; set; }
    }
}
