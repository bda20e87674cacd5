/*
 * Defines the capability bit flags and the wire names that serialization and the response's
 * reflection lookup use for them. Several wire names differ from the member names, so any matching
 * has to go through the XmlEnum attribute.
 */
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PointingDevice
{
    [Flags]
    public enum CapabilityType
    {
        [XmlEnum(CapabilityConstString.None)]
        None = 0x00,
        [XmlEnum(CapabilityConstString.TouchPadControl)]
        TouchPadControl = 0x01,
        [XmlEnum(CapabilityConstString.FiveBcpPresent)]
        FiveBcpPresent = 0x02,
		[XmlEnum(CapabilityConstString.ThreePlusTwoBcpPresent)]
		ThreePlusTwoBcpPresent = 0x04,
		[XmlEnum(CapabilityConstString.TwoBcpPresent)]
		TwoBcpPresent = 0x08,

    }

    internal static class CapabilityConstString
    {
        public const string None = "None";
        public const string TouchPadControl = "TouchPadControl";
        public const string FiveBcpPresent = "5BCP-Present";
		public const string ThreePlusTwoBcpPresent = "3+2BCP-Present";
		public const string TwoBcpPresent = "2BCP-Present";
    }
}
