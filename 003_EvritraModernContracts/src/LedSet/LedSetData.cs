namespace Evritra.Modern.Contracts.LedSet
{
    using System.Xml.Serialization;

    /// <summary>Where the lighting module keeps the active profile (HKLM).</summary>
    public static class LedRegString
    {
        public const string RegLedProfileChangePath = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\LedSettingsPlugin\Profile";
        public const string RegLedProfileChangeValue = @"LedProfileID";
    }

    public sealed class Status
    {
        [XmlAttribute("key")]
        public string Key { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>The lighting capabilities as key/value pairs (e.g. "ledlayoutversion", "MemoryPanelType").</summary>
    [XmlRoot(ElementName = "LedCapabiltyResponse", Namespace = null)]
    public sealed class LedCapabiltyResponse
    {
        [XmlArray("StatusList")]
        [XmlArrayItem("Status")]
        public Status[] StatusList { get; set; } = new Status[0];
    }

    [XmlRoot(ElementName = "LedAllInformation", Namespace = null)]
    public sealed class LedAllInformation
    {
    }

    [XmlRoot(ElementName = "LedInformationRequestCS", Namespace = null)]
    public sealed class LedInformationRequestCS
    {
    }

    [XmlRoot(ElementName = "LedSetProfileIDRequestCS", Namespace = null)]
    public sealed class LedSetProfileIDRequestCS
    {
        public int profileid { get; set; }
        public bool iseditmode { get; set; }
    }

    [XmlRoot(ElementName = "LedReadProfileRequestCS", Namespace = null)]
    public sealed class LedReadProfileRequestCS
    {
        public int profileid { get; set; }
    }

    [XmlRoot(ElementName = "LedBrightnessRequestCS", Namespace = null)]
    public sealed class LedBrightnessRequestCS
    {
        public int nbrightness { get; set; }
    }

    public sealed class LedInformationCS
    {
        public string type { get; set; }
    }

    [XmlRoot(ElementName = "LedInformationResponseCS", Namespace = null)]
    public sealed class LedInformationResponseCS
    {
        [XmlArray("StatusList")]
        [XmlArrayItem("LedInformation")]
        public LedInformationCS[] StatusList { get; set; } = new LedInformationCS[0];
    }

    [XmlRoot(ElementName = "LedGetProfileIDResponseCS", Namespace = null)]
    public sealed class LedGetProfileIDResponseCS
    {
        public string Didsuccess { get; set; }
        public int profileid { get; set; }
    }
}
