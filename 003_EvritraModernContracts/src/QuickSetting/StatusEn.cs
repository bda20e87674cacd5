namespace Evritra.Modern.Contracts.QuickSetting
{
    /// <summary>A quick setting's state, as QuickSettingStatus.Status carries it.</summary>
    public enum StatusEn
    {
        QUICKSETTING_STATUS_OFF = 0,
        QUICKSETTING_STATUS_ON = 1,
        QUICKSETTING_STATUS_UNKNOWN = 2
    }
}
