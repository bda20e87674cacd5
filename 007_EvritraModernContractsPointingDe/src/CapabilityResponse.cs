/*
 * Converts a flags value of capabilities to and from an XML list of key/value elements. The
 * serializer skips the flags property and reads and writes only the array property. The array's
 * getter writes one element valued "True" for each set flag, and its setter rebuilds the flags
 * from the elements it receives. Both directions take each key from the enum member's XmlEnum name
 * when it has one, and from the member name otherwise, so "5BCP-Present" maps to FiveBcpPresent.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Evritra.Modern.Contracts.PointingDevice
{
    [XmlRoot("CapabilityResponse", Namespace=null)]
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
                foreach (var field in Enum.GetValues(typeof(CapabilityType)))
                {
                    // None is 0, so this test never passes for it and None is never written. For
                    // example, 0x09 gives two elements, TouchPadControl and 2BCP-Present.
                    if ((Capabilities & (CapabilityType)field) != 0)
                    {
                        // Looks up the member by name to read its wire name, because the
                        // serializer's enum mapping does not apply to this hand-built list.
                        var attribute = typeof(CapabilityType).GetMember(field.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>();
                        String key = attribute == null ?
                            field.ToString() : attribute.Name;
                        result.Add(new Capability()
                        {
                            Key = key.ToString(),
                            Value = Boolean.TrueString
                        });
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

                // An empty list means no capabilities.
                if (value.Count() <= 0)
                {
                    Capabilities = Contracts.PointingDevice.CapabilityType.None;
                    return;
                }

                // Starts from None so that any flag missing from the list ends up cleared.
                Capabilities = Contracts.PointingDevice.CapabilityType.None;
                var allCaps = Enum.GetValues(typeof(CapabilityType));
                foreach (var capability in value)
                {
                    foreach (var field in allCaps)
                    {
                        var attribute = typeof(CapabilityType).GetMember(field.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>();
                        String key = attribute == null ?
                            field.ToString() : attribute.Name;
                        // Keys are compared case-sensitively, but values are compared
                        // case-insensitively. Keys that match no member are ignored.
                        if (capability.Key == key)
                        {
                            // "true" sets the bit and "false" clears it. Any other value leaves
                            // the bit unchanged. Later elements override earlier ones for the same
                            // key.
                            if (capability.Value.Equals(Boolean.TrueString, StringComparison.InvariantCultureIgnoreCase))
                            {
                                Capabilities |= (CapabilityType)field;
                            }
                            else if (capability.Value.Equals(Boolean.FalseString, StringComparison.InvariantCultureIgnoreCase))
                            {
                                Capabilities &= ~(CapabilityType)field;
                            }
                            // Stops at the first member whose key matches, since keys are
                            // distinct.
                            break;
                        }
                    }
                }
            }
        }
    }
}
