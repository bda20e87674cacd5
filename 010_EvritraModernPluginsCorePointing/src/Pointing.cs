using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evritra.Modern.Plugins.Core.PointingDeviceContracts
{
    internal class CapabilityXMLConstant
    {
        public const string tagCapabilityList = "CapabilityList";
        public const string tagCapability = "Capability";
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class CapabilityResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("CapabilityList",
            Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CapabilityList List { get; set; }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class CapabilityList
    {
        public CapabilityList()
        {
            this.Items = new List<Capability>();
        }

        [System.Xml.Serialization.XmlElementAttribute("Capability",
            Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        public List<Capability> Items { get; set; }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class Capability
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string key { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string value { get; set; }
    }
}
