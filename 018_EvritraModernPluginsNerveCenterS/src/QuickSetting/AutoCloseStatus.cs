/*
 * Exposes the optimizer quick setting as a QuickSettingControl backed by the "OptimizerStatus"
 * string under the current user's gaming plugin Setting key. GetStatus turns the stored text into
 * a status code, and SetStatus writes the text back.
 */
using Evritra.Modern.Contracts.QuickSetting;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Win32;


namespace Evritra.Modern.Plugins.NerveCenterSPlugin.QuickSetting
{
    class AutoCloseStatus : QuickSettingControl
    {
        int QuickSettingControl.GetStatus()
        {
            // Only the exact lowercase strings "on" and "off" match. Null, other casing or any
            // other text gives UNKNOWN.
            string statusString = RegistryHelper.GetInstance().GetRegistryString(Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Setting", "OptimizerStatus", true);
            if (statusString == "on")
                return (int)StatusEn.QUICKSETTING_STATUS_ON;
            if (statusString == "off")
                return (int)StatusEn.QUICKSETTING_STATUS_OFF;

            return (int)StatusEn.QUICKSETTING_STATUS_UNKNOWN;

        }
        bool QuickSettingControl.SetStatus(int status)
        {
            string statusString = null;
            // Codes other than ON and OFF, UNKNOWN included, return false without writing
            // anything.
            if (status == (int)StatusEn.QUICKSETTING_STATUS_ON)
                statusString = "on";
            else if (status == (int)StatusEn.QUICKSETTING_STATUS_OFF)
                statusString = "off";
            else
                return false;

            return RegistryHelper.GetInstance().SetRegistryData(Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Setting", "OptimizerStatus", statusString);


        }
    }
}
