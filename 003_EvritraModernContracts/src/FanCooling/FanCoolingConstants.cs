namespace Evritra.Modern.Contracts.FanCooling
{
    public enum ThermalStatus
    {
        Unknown = 0,
        Quiet = 1,
        Balance = 2,
        Intelligence = 2,
        Performance = 3,

        // The names the system plug-in (thermal mode 3 and 4) uses for the same values: NA is "no mode"
        // (a power plan that maps to none), Smart the quiet mode, GAMING the intelligent mode.
        Notfound = Unknown,
        NA = Unknown,
        Smart = Quiet,
        GAMING = Intelligence
    }

    public enum IntelligenceStatus
    {
        Balance = 0,
        Performance = 1,
        
    }

    public enum TriggerReason
    {
        Unknown = 0,
        UserTrigger = 1,
        FnQTrigger = 2,
        GameTrigger = 3,
        PowerPlanTrigger = 4,

        // The names the system plug-in uses for the same callers: the plug-in itself, the app (its UI),
        // a forced change on game start and a power plan change.
        PLUGIN = Unknown,
        APP = UserTrigger,
        SetByUI = UserTrigger,
        FORCE = GameTrigger,
        POWERCHANGE = PowerPlanTrigger,
    }

    public static class FanString
    {
        public const string SmartMode = "SmartMode";
        public const string SmartFanfeature = "SmartFanfeature";
        public const string ThermalModeVersion = "ThermalModeVersion";
        public const string SupporttedThermalMode = "SupporttedThermalMode";
    }

    public static class FanRegString
    {
        public const string ThermalModeReasonReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\FanManagerPlugin\ThermalModeReason";
        public const string Caller = @"Caller";
        public const string ThermalSettingStatusReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\FanManagerPlugin\SmartFanModeEvent";
        public const string ThermalRealStatusReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\FanManagerPlugin\RealStatusEvent";
        public const string SmartFanMode = @"SmartFanMode";
        public const string FanSettingReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Setting";
        public const string PerformanceOCReg = @"PerformanceOCStatus";
        public const string ThermalModeAutoReg = @"ThermalModeAutoStatus";
        public const string IntelligenceAutoGameStatus = @"IntelligenceAutoGameStatus";

    }
}
