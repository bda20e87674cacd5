namespace Evritra.Modern.Plugins.NerveCenterSPlugin.QuickSetting
{
    /// <summary>
    /// A quick-setting switch (AutoClose, NetworkBoost): its status as a StatusEn value.
    /// </summary>
    interface QuickSettingControl
    {
        int GetStatus();

        bool SetStatus(int status);
    }
}
