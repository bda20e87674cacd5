/*
 * Response tree for a security information query, mapped to XML by XmlSerializer. The root holds
 * one element per area: device snapshot, antivirus and firewall info, VPN, password manager,
 * Windows activation and volume encryption. An area the sender leaves out is read back as null.
 * Nested types use attributes for flags and names, and child elements for values that may be
 * absent.
 */
using System.Xml.Serialization;

namespace SecurityCenterContract.DataTypes.GetSecurityInformation
{
    /// <summary>
    /// An empty XmlRoot keeps the default root element name, which is the class name.
    /// </summary>
    [XmlRoot()]
    public sealed class SecurityInformationResponse
    {
        [XmlElement]
        public SecuritySnapshot SecuritySnapshot { get; set; }

        [XmlElement]
        public WindowsSecurityCenterInfo WindowsSecurityCenterInfo { get; set; }

        /// <summary>
        /// No element name is given, so the XML element takes the property name Ioc rather than the
        /// type name.
        /// </summary>
        [XmlElement]
        public IntelOnlineConnect Ioc { get; set; }

        [XmlElement]
        public Vpn Vpn { get; set; }

        [XmlElement]
        public PasswordManager PasswordManager { get; set; }

        [XmlElement]
        public WindowsActivation WindowsActivation { get; set; }

        [XmlElement]
        public BitLocker BitLocker { get; set; }
    }

    public class WindowsActivation
    {
        /// <summary>
        /// Nullable, so a response without this element reads as null rather than false.
        /// </summary>
        [XmlElement]
        public bool? IsActivated { get; set; }
    }

    public class BitLocker
    {
        /// <summary>
        /// Volumes arrive under a VolumeList wrapper. A missing wrapper leaves the array null
        /// rather than empty.
        /// </summary>
        [XmlArray]
        public VolumeStatus[] VolumeList { get; set; }
    }

    public class VolumeStatus
    {
        [XmlElement]
        public string VolumeName { get; set; }

        [XmlElement]
        public string VolumeLabel { get; set; }

        [XmlElement]
        public string VolumeType { get; set; }

        /// <summary>
        /// Nullable like the activation flag, so a missing element stays null instead of reading as
        /// not encrypted.
        /// </summary>
        [XmlElement]
        public bool? Encrypted { get; set; }
    }

    public class WindowsSecurityCenterInfo
    {
        [XmlAttribute("Status")]
        public string Status { get; set; }
        [XmlAttribute("ErrorMessage")]
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Non-nullable attribute, so an absent value reads as false, the same as an explicit
        /// false.
        /// </summary>
        [XmlAttribute("McAfeeInstalled")]
        public bool McAfeeInstalled { get; set; }

        [XmlAttribute("hide")]
        public bool Hide { get; set; }
        [XmlElement]
        public AntiVirus AntiVirus { get; set; }
        /// <summary>
        /// Holds many products where AntiVirus holds one. Both can be present and each is mapped
        /// independently.
        /// </summary>
        [XmlArray]
        public AntiVirus[] AntiVirusArray { get; set; }
        [XmlElement]
        public Firewall Firewall { get; set; }
        [XmlArray]
        public Firewall[] FirewallArray { get; set; }
        [XmlElement]
        public McAfeeStatus McAfeeStatus { get; set; }
    }

    public class Firewall
    {
        [XmlAttribute("type")]
        public AntiVirusType Type { get; set; }
        [XmlElement]
        public string ProductName { get; set; }
        [XmlElement]
        public ProtectStatus ProductStatus { get; set; }
    }

    public class AntiVirus
    {
        [XmlAttribute("type")]
        public AntiVirusType Type { get; set; }
        [XmlElement]
        public string ProductName { get; set; }

        [XmlElement]
        public ProtectStatus ProductStatus { get; set; }
    }

    /// <summary>
    /// Shaped like the antivirus and firewall entries, but with a ProductType element and a
    /// nullable up-to-date flag.
    /// </summary>
    public class ProductDetails
    {
        [XmlElement]
        public ProductType ProductType { get; set; }
        [XmlElement]
        public string ProductName { get; set; }
        [XmlElement]
        public ProtectStatus ProductStatus { get; set; }
        [XmlElement]
        public bool? IsUpToDate { get; set; }
    }

    public class IntelOnlineConnect
    {
        [XmlAttribute(AttributeName = "isInstalled")]
        public bool IsInstalled { get; set; }
    }

    public class PasswordManager
    {
        [XmlAttribute(AttributeName = "isInstalled")]
        public bool IsInstalled { get; set; }
    }

    public class Vpn
    {
        [XmlAttribute(AttributeName = "isInstalled")]
        public bool IsInstalled { get; set; }

        [XmlAttribute(AttributeName = "isEnabled")]
        public bool IsEnabled { get; set; }

        [XmlElement]
        public string DataUsage { get; set; }

        [XmlElement]
        public string DataPlan { get; set; }
    }

    public sealed class SecuritySnapshot
    {
        [XmlElement]
        public bool? FingerPrintEnabled { get; set; }

        [XmlElement]
        public bool? FacialIdEnabled { get; set; }

        /// <summary>
        /// Unlike the other two snapshot flags, this is a plain bool, so a missing element reads as
        /// false.
        /// </summary>
        [XmlElement]
        public bool SystemPasswordSetted { get; set; }
    }
}
