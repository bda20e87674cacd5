// Stand-in for the plug-in host's client SDK: an event the host hands to a plug-in, and its answer.
using System.Xml.Serialization;

namespace Evritra.Modern.ImController.ImClient.Models
{
    [XmlRoot("EventReaction")]
    public class EventReaction
    {
        [XmlAttribute("monitorName")]
        public string MonitorName { get; set; }

        [XmlAttribute("triggerName")]
        public string TriggerName { get; set; }

        [XmlElement("Parameter")]
        public string Parameter { get; set; }

        /// <summary>The monitor's and trigger's names under the short names some plug-ins read.</summary>
        [XmlIgnore]
        public string Monitor { get => MonitorName; set => MonitorName = value; }

        [XmlIgnore]
        public string Trigger { get => TriggerName; set => TriggerName = value; }

        /// <summary>The type of the parameter, where the host gives one.</summary>
        [XmlAttribute("dataType")]
        public string DataType { get; set; }
    }

    [XmlRoot("EventResponse")]
    public class EventResponse
    {
        public string Data { get; set; }

        public int KeepAliveMinutes { get; set; }

        public string DataType { get; set; }

        public string Parameter { get; set; }
    }
}
