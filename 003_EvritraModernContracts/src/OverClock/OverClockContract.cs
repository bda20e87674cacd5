/*
 * Names the overclock plugin's registry locations: mode-change and reason events under
 * Event\OverClockPlugin, the auto-enable setting under AutoEnableSettings, and a Data key whose
 * value is named type.
 */
namespace Evritra.Modern.Contracts.OverClock
{
    using System.Xml.Serialization;

    /// <summary>
    /// Declared again with the same members as the GameDetect ACAdapterModeType, but the two are
    /// distinct types, so passing one as the other needs a cast through int; their XML text is the
    /// same.
    /// </summary>
    public enum ACAdapterModeType
    {
        [XmlEnum(Name = "None")]
        None = 0,
        [XmlEnum(Name = "Limited")]
        Limited = 1,
        [XmlEnum(Name = "Full")]
        Full = 2
    }

    public static class OCRegString
    {
        public const string RegOCOnEventPath = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\OverClockPlugin\OCModeChangeEvent";
        public const string RegOCOnEventValue = @"OCMode";
        public const string RegOCOnReasonPath = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\OverClockPlugin\OCOnOffReasonEvent";
        public const string RegOCOnReasonValue = @"Reason";

        public const string AutoEnableOCPath = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\AutoEnableSettings\AutoEnableOC";
        public const string AutoEnableOCValue = @"AutoEnableOC";

        public const string RegIsSupportMemOCPath = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\OverClockPlugin";
        public const string RegIsSupportMemValue = @"type";
    }

    public static class OverClockString
    {
        public const string XtuService = "XtuService";
        public const string nvDriver = "nvDriver";
        public const string Install = "Install";
        public const string Uninstall = "Uninstall";
    }


}
