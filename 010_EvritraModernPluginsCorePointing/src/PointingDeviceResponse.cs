/*
 * Defines the settings message: a PointingDeviceResponse root holds one SettingList, and each
 * Setting in it serializes as a Setting element. The key, enabled and errorCode properties become
 * attributes, and value becomes the element text. PointingDeviceRequest wraps the same SettingList
 * type, so requests and responses share one entry shape. XMLValue is a separate tagged value that
 * holds one typed field chosen by XMLType and formats it as a string.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evritra.Modern.Plugins.Core.PointingDeviceContracts
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public partial class PointingDeviceResponse
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("SettingList",
            Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SettingList List { get; set; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public sealed partial class SettingList
    {
        public SettingList()
        {
            // Starts with an empty list, so code that builds a message can call Items.Add without
            // a null check.
            this.Items = new List<Setting>();
        }

        [System.Xml.Serialization.XmlElementAttribute("Setting",
            Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        public List<Setting> Items { get; set; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public sealed partial class Setting
    {
        public Setting()
        {
            // Key and value start empty rather than null. enabled defaults to XMLBoolean.False,
            // the enum's zero member, and errorCode stays null; XmlSerializer leaves the null
            // attribute out but always writes enabled.
            this.key = string.Empty;
            this.value = string.Empty;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string key { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string value { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public XMLBoolean enabled { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string errorCode { get; set; }
    }

    public struct XMLValue
    {
        private XMLType m_Type;
        private XMLOnOff m_OnOff;
        private XMLBoolean m_Boolean;
        private double m_double;
        private string m_str;
        private int m_Int;

        /// <summary>
        /// Zeroes every field first, since a struct constructor must assign all of them, and then
        /// stores value only in the field chosen by type. The unboxing cast throws if the boxed
        /// type does not match, for example 5L passed with XMLType.INT. A null value throws for
        /// every type except STRING. Example: new XMLValue(XMLType.BOOLEAN, true) sets m_Boolean to
        /// True.
        /// </summary>
        public XMLValue(XMLType type, object value)
        {
            m_Type = type;
            m_OnOff = XMLOnOff.Off;
            m_Boolean = XMLBoolean.False;
            m_str = string.Empty;
            m_Int = 0;
            m_double = 0.0;

            switch (m_Type)
            {
                case XMLType.BOOLEAN:
                    m_Boolean = (bool)value ? XMLBoolean.True : XMLBoolean.False;
                    break;
                case XMLType.ONOFF:
                    m_OnOff = (XMLOnOff)value;
                    break;
                case XMLType.STRING:
                    m_str = (string)value;
                    break;
                case XMLType.INT:
                    m_Int = (int)value;
                    break;
                case XMLType.DOUBLE:
                    m_double = (double)value;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Formats only the field chosen by m_Type, using enum member names, so BOOLEAN gives
        /// "True" or "False" and ONOFF gives "On" or "Off". default(XMLValue) has type BOOLEAN and
        /// prints "False".
        /// </summary>
        public override string ToString()
        {
            switch (m_Type)
            {
                case XMLType.BOOLEAN:
                    return m_Boolean.ToString();
                case XMLType.DOUBLE:
                    return m_double.ToString();
                case XMLType.INT:
                    return m_Int.ToString();
                case XMLType.ONOFF:
                    return m_OnOff.ToString();
                case XMLType.STRING:
                    return m_str;
                default:
                    return string.Empty;
            }
        }
    }
}
