namespace Evritra.Modern.Contracts.OverClock
{
    using System.Xml.Serialization;

    /// <summary>
    /// This class defines the response message for the OC status (memory frequencies, memory and GPU OC state)
    /// </summary>
    [XmlRoot(ElementName = "OverClockSetStatus", Namespace = null)]
    public sealed class OverClockSetStatus
    {
        public string MemMaxNormalFrequency { get; set; }

        public string MemMaxOCFrequency { get; set; }

        public string MemCurrentFrequency { get; set; }

        public bool? MemoryOCMode { get; set; }

        public string GPUOCState { get; set; }
    }
}
