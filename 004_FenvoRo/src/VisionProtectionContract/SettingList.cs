using System.Collections.Generic;
using System.Xml.Serialization;

namespace VisionProtectionContract
{
    /// <summary>
    /// The eye-care settings message: a SettingList root whose Setting elements carry a key attribute
    /// and the value as element text, for example &lt;Setting key="EyeModeState"&gt;True&lt;/Setting&gt;.
    /// </summary>
    [XmlRoot("SettingList", Namespace = "", IsNullable = false)]
    public sealed class SettingList
    {
        public SettingList()
        {
            this.Items = new List<Setting>();
        }

        [XmlElement("Setting")]
        public List<Setting> Items { get; set; }
    }

    public sealed class Setting
    {
        public Setting()
        {
            this.key = string.Empty;
            this.value = string.Empty;
        }

        [XmlAttribute()]
        public string key { get; set; }

        [XmlText()]
        public string value { get; set; }
    }
}
