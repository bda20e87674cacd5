/*
 * Names the gaming capabilities in two ways. CapabilityConstString gives their wire strings as
 * constants, and the CapabilityType flag enum gives each capability one bit. Each bit carries an
 * XmlEnum attribute whose string CapabilityResponse reads by reflection to turn set bits into
 * Capability entries and back. A string with no enum member travels only as a free Capability
 * entry. Where a member name and its XML name differ, the XML name is what goes on the wire.
 */
using System;

namespace Evritra.Modern.Contracts.GameCommon
{
    /// <summary>
    /// Plain string constants. Most equal an XmlEnum name below, so comparing a Capability key with
    /// them matches what CapabilityResponse writes.
    /// </summary>
    public static class CapabilityConstString
    {
        public const string None = "None";
        public const string FanCoolingfeature = "FanCoolingfeature";
        public const string GameDetectfeature = "DetectGameStartfeature";
        public const string Record = "Record";
        public const string ShowOSD = "ShowOSD";
        public const string CpuInfoFeature = "CpuInfoFeature";
        public const string GpuInfoFeature = "GpuInfoFeature";
        public const string UsePercentageInfoFeature = "UsePercentageInfoFeature";
        public const string MemoryInfoFeature = "MemoryInfoFeature";
        public const string HDDInfoFeature = "HDDInfoFeature";
        public const string Registryfeature = "Registryfeature";
        public const string KeyboardLedfeature = "KeyboardLedfeature";
        public const string TouchPadLedfeature = "TouchPadLedfeature";
        public const string SpeakerLedfeature = "SpeakerLedfeature";
        public const string ZoneAreaCount = "ZoneAreaCount";
        public const string WinKeyLockfeature = "WinKeyLockfeature";
        public const string Touchpadlockfeature = "Touchpadlockfeature";
        public const string NetworkBoostFeature = "NetworkBoostFeature";
        public const string CpuOCfeature = "CpuOCfeature";
        public const string GpuOCfeature = "GpuOCfeature";
        public const string Fanfeature = "Fanfeature";
        public const string Tempfeature = "Tempfeature";
        public const string OCHotkeyfeature = "OCHotkeyfeature";
        public const string GameModefeature = "GameModefeature";
        public const string LedSetfeature = "LedSetfeature";
        public const string LedSwitchButtonfeature = "LedSwitchButtonfeature";
        public const string GameRecordButtonfeature = "GameRecordButtonfeature";
        public const string MemOCfeature = "MemOCfeature";
        public const string MacroKeyfeature = "MacroKeyfeature";
        public const string HybridModeFeature = "HybridModeFeature";
        /// <summary>
        /// The constant's name and its string differ: the string equals the XML name of
        /// CapabilityType.MemCleanfeature.
        /// </summary>
        public const string RAMClearFeature = "OptimizationFeature";
        public const string SmartFanfeature = "SmartFanfeature";
        /// <summary>
        /// From here on the constants have no CapabilityType member, so CapabilityResponse keeps
        /// entries with these keys in capabilityList instead of setting a bit.
        /// </summary>
        public const string AdvancedCpuOCfeature = "AdvancedCpuOCfeature";
        public const string OverDrivefeature = "overDriveFeature";
        public const string liteGaming = "liteGaming";
        public const string desktopType = "desktopType";
        public const string Accessoryfeature = "accessoryFeature";
    }

    /// <summary>
    /// Each member after None is a distinct power of two, from 1 (2^0) to 1073741824 (2^30), so
    /// values combine with | and are tested with &amp;. The int base type leaves no further
    /// positive bit, because 2^31 = 2147483648 exceeds int.MaxValue.
    /// </summary>
    [Flags]
    public enum CapabilityType
    {
        /// <summary>
        /// Zero never passes the (Capabilities &amp; flag) != 0 test, so None is never written.
        /// Reading None as true or false changes nothing, because x | 0 and x &amp; ~0 both equal
        /// x.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("None")]
        None = 0,
        [System.Xml.Serialization.XmlEnumAttribute("FanCoolingfeature")]
        FanCoolingfeature = 1,
        [System.Xml.Serialization.XmlEnumAttribute("DetectGameStartfeature")]
        GameDetectfeature = 2,
        [System.Xml.Serialization.XmlEnumAttribute("Record")]
        Record = 4,
        [System.Xml.Serialization.XmlEnumAttribute("ShowOSD")]
        ShowOSD = 8,

        [System.Xml.Serialization.XmlEnumAttribute("CpuInfoFeature")]
        CpuInfoFeature = 16,
        [System.Xml.Serialization.XmlEnumAttribute("GpuInfoFeature")]
        GpuInfoFeature = 32,
        [System.Xml.Serialization.XmlEnumAttribute("MemoryInfoFeature")]
        MemoryInfoFeature = 64,
        [System.Xml.Serialization.XmlEnumAttribute("HDDInfoFeature")]
        HDDInfoFeature = 128,
        [System.Xml.Serialization.XmlEnumAttribute("UsePercentageInfoFeature")]
        UsePercentageInfoFeature = 256,
        [System.Xml.Serialization.XmlEnumAttribute("Registryfeature")]
        Registryfeature = 512,

        [System.Xml.Serialization.XmlEnumAttribute("KeyboardLedfeature")]
        KeyboardLedfeature = 1024,
        [System.Xml.Serialization.XmlEnumAttribute("TouchPadLedfeature")]
        TouchPadLedfeature = 2048,
        [System.Xml.Serialization.XmlEnumAttribute("SpeakerLedfeature")]
        SpeakerLedfeature = 4096,
        [System.Xml.Serialization.XmlEnumAttribute("ZoneAreaCount")]
        ZoneAreaCount = 8192,
        [System.Xml.Serialization.XmlEnumAttribute("WinKeyLockfeature")]
        WinKeyLockfeature = 16384,
        [System.Xml.Serialization.XmlEnumAttribute("Touchpadlockfeature")]
        Touchpadlockfeature = 32768,

        /// <summary>
        /// Serialized as NetworkBoostFeature, matching CapabilityConstString.NetworkBoostFeature,
        /// even though the member has a different name.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("NetworkBoostFeature")]
        NetworkEnhancefeature = 65536,
        [System.Xml.Serialization.XmlEnumAttribute("CpuOCfeature")]
        CpuOCfeature = 131072,
        [System.Xml.Serialization.XmlEnumAttribute("GpuOCfeature")]
        GpuOCfeature = 262144,
        [System.Xml.Serialization.XmlEnumAttribute("Fanfeature")]
        Fanfeature = 524288,
        [System.Xml.Serialization.XmlEnumAttribute("Tempfeature")]
        Tempfeature = 1048576,
        [System.Xml.Serialization.XmlEnumAttribute("OCHotkeyfeature")]
        OCHotkeyfeature = 2097152,
        [System.Xml.Serialization.XmlEnumAttribute("GameModefeature")]
        GameModefeature = 4194304,
        [System.Xml.Serialization.XmlEnumAttribute("MemOCfeature")]
        MemOCfeature = 8388608,
        [System.Xml.Serialization.XmlEnumAttribute("LedSetfeature")]
        LedSetfeature = 16777216,
        /// <summary>
        /// The member name drops a letter, but its XML name LedSwitchButtonfeature matches the
        /// string constant.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("LedSwitchButtonfeature")]
        LedSwithButtonfeature = 33554432,
        [System.Xml.Serialization.XmlEnumAttribute("GameRecordButtonfeature")]
        GameRecordButtonfeature = 67108864,
        [System.Xml.Serialization.XmlEnumAttribute("MacroKeyfeature")]
        MacroKeyfeature = 134217728,
        /// <summary>
        /// Written and read under the XML name HybridModeFeature, which is
        /// CapabilityConstString.HybridModeFeature; the member name itself never reaches the wire.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("HybridModeFeature")]
        GSyncfeature = 268435456,
        /// <summary>
        /// Written as OptimizationFeature, the value of CapabilityConstString.RAMClearFeature.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("OptimizationFeature")]
        MemCleanfeature = 536870912,
        /// <summary>
        /// Highest bit in use, 2^30. All flags combined give 2147483647, which is int.MaxValue.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("SmartFanfeature")]
        SmartFanfeature = 1073741824,
    }
}
