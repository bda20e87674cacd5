namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    /// <summary>
    /// What a feature control is asked to do (game enter: Open, game exit: Close).
    /// </summary>
    public enum OP_TYPE
    {
        None,
        Open,
        Close
    }

    /// <summary>
    /// The events that ControlManager hands to the feature controls. KeyLockerModule.dll receives the value
    /// (EventHandle) for MouseChange, SystemResume and the locker status changes.
    /// </summary>
    public enum EventType
    {
        GameEnter,
        GameExit,
        ToastGameEnter,
        SystemSuspend,
        SystemResume,
        UserLogon,
        UserLogoff,
        AC,
        DC,
        PowerACDC,
        PowerACDCFromBackgroud,
        PowerScheme,
        MouseChange,
        LockerTouchpadStatusChange,
        LockerWinKeyStatusChange,
        SmartFanModeChange,
        ThermalRealStatusChange,
        PerFormanceOC,
        IntelligenceAutoSwitch,
        ResetThermalMode,
        FanDisableByOCOn,
        OCStatusChange,
        LedProfileChange,
        VangtageInstall,
        VangtageUninstall
    }
}
