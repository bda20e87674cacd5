namespace Evritra.Modern.Contracts.Locker
{
    using System.Xml.Serialization;

    /// <summary>The touchpad lock and the Windows-key lock ("on"/"off").</summary>
    [XmlRoot(ElementName = "KeyLockInformation", Namespace = null)]
    public sealed class KeyLockInformation
    {
        [XmlElement("TPstatus")]
        public string TPstatus { get; set; }

        [XmlElement("WinKeystatus")]
        public string WinKeystatus { get; set; }
    }
}
