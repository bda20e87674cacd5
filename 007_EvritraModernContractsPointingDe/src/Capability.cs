/*
 * Carries one capability as an XML element, with the key as an attribute and the value as text,
 * both starting empty instead of null.
 */
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PointingDevice
{
    [XmlRoot("Capability")]
    public sealed class Capability
    {
        public Capability()
        {
            this.Key = String.Empty;
            this.Value = String.Empty;
        }

        [XmlAttribute("key")]
        public String Key { get; set; }
        [XmlText]
        public String Value { get; set; }
    }
}
