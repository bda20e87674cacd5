using System.Xml.Serialization;

namespace ElbeDex.SecurityCenter.Services.SecurityCenterProducts.McAfeeModels
{
    /// <summary>
    /// The SDK's answer to CapabilityCheck: per API, status "0" when it can be called.
    /// </summary>
    [XmlRoot("CapabilityApi")]
    public class CapabilityApi
    {
        [XmlElement("OpenWSSInContext")]
        public ApiCapability OpenWSSInContext { get; set; }

        [XmlElement("LaunchMcAfeeBuy")]
        public ApiCapability LaunchMcAfeeBuy { get; set; }
    }

    public class ApiCapability
    {
        [XmlAttribute("status")]
        public string status { get; set; }
    }
}
