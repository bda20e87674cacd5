// Stand-in for the maker's telemetry library: a stored telemetry event, one line of XML in the event file.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evritra.Modern.ImController.EventLogging.Models
{
    [XmlRoot("Event")]
    public class EventRecord
    {
        [XmlAttribute("time")]
        public string Time { get; set; }

        [XmlAttribute("channel")]
        public string Channel { get; set; }

        [XmlAttribute("product")]
        public string Product { get; set; }

        [XmlAttribute("version")]
        public string Version { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("classification")]
        public string Classification { get; set; }

        [XmlElement("Variable")]
        public List<EventRecordVariable> Variables { get; set; }
    }

    public class EventRecordVariable
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
