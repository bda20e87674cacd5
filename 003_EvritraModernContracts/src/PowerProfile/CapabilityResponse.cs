using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    [Flags]
    public enum CapabilityType
    {
        None = 0x00,
        IsPowerAgendaCapable = 0x01,
        IsPowerPlanCapable = 0x02,
        IsUSBChargingCapable = 0x04,
        IsUSBRapidChargingCapable = 0x08,
    }

    [XmlRoot("Capability")]
    public sealed class Capability
    {
        [XmlAttribute("key")]
        public String Key { get; set; }
        [XmlText]
        public String Value { get; set; }
    }

    [XmlRoot("CapabilityResponse", Namespace = null)]
    public sealed class CapabilityResponse
    {
        [XmlIgnore]
        public CapabilityType Capabilities { get; set; }

        [XmlArray("CapabilityList")]
        [XmlArrayItem("Capability", typeof(Capability))]
        public Capability[] XmlCapabilityListDoNotUse
        {
            get
            {
                List<Capability> result = new List<Capability>();
                foreach (CapabilityType field in Enum.GetValues(typeof(CapabilityType)))
                {
                    if ((Capabilities & field) != 0)
                    {
                        result.Add(new Capability() { Key = field.ToString(), Value = Boolean.TrueString });
                    }
                }
                return result.ToArray();
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("XmlCapabilityListDoNotUse");
                }
                Capabilities = CapabilityType.None;
                foreach (var capability in value)
                {
                    CapabilityType field;
                    if (Enum.TryParse(capability.Key, out field) && Boolean.TrueString.Equals(capability.Value, StringComparison.InvariantCultureIgnoreCase))
                    {
                        Capabilities |= field;
                    }
                }
            }
        }
    }
}
