using System.Xml.Serialization;

namespace Evritra.Modern.Plugins.Core.PointingDeviceContracts
{
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public partial class PointingDeviceRequest
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("SettingList",
            Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SettingList List { get; set; }
    }
}
