// Stand-in for the maker's core types: one setting of the host's subscription file, with the machines it applies to.
using System.Xml.Serialization;
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;

namespace Evritra.Modern.CoreTypes.Models.Subscription
{
    [XmlType("Setting")]
    public class AppSetting
    {
        [XmlAttribute("key")]
        public string Key { get; set; }
        [XmlAttribute("value")]
        public string Value { get; set; }
        [XmlAttribute("manufacturer")]
        public string Manufacturer { get; set; }
        [XmlAttribute("brand")]
        public BrandType Brand { get; set; }
        [XmlAttribute("country")]
        public string Country { get; set; }
        [XmlAttribute("subBrand")]
        public string SubBrand { get; set; }
        [XmlAttribute("family")]
        public string Family { get; set; }
        [XmlAttribute("mtm")]
        public string Mtm { get; set; }
        [XmlAttribute("language")]
        public string Language { get; set; }
        [XmlAttribute("enclosureType")]
        public EnclosureType EnclosureType { get; set; }
    }
}
