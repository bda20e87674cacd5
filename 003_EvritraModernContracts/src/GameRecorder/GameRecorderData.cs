namespace Evritra.Modern.Contracts.GameRecorder
{
    using System.Xml.Serialization;

    /// <summary>The recorder's settings: audio on/off, the longest recording (minutes) and the frame rate.</summary>
    [XmlRoot(ElementName = "RecorderSettings", Namespace = null)]
    public sealed class RecorderSettings
    {
        [XmlElement("RecordAudio")]
        public string RecordAudio { get; set; }

        [XmlElement("MaxRecordMinutes")]
        public int MaxRecordMinutes { get; set; }

        [XmlElement("FrameRate")]
        public int FrameRate { get; set; }
    }

    /// <summary>Whether a recording runs ("on"/"off").</summary>
    [XmlRoot(ElementName = "RecorderStatus", Namespace = null)]
    public sealed class RecorderStatus
    {
        [XmlElement("Status")]
        public string Status { get; set; }
    }
}
