/*
 * Carries one setting element: key, enabled and errorCode are XML attributes and the value is
 * element text. Enabled and ErrorCode start null, so the serializer omits them unless they are
 * set.
 */
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PointingDevice
{
    [XmlRoot("Setting")]
    public sealed class Setting
    {
        public Setting()
        {
            this.Key = String.Empty;
            this.Value = String.Empty;
            this.Enabled = null;
            this.ErrorCode = null;
        }

        [XmlAttribute("key")]
        public String Key { get; set; }
        [XmlAttribute("enabled")]
        public String Enabled { get; set; }
        [XmlAttribute("errorCode")]
        public String ErrorCode { get; set; }
        [XmlText]
        public String Value { get; set; }
    }
}
