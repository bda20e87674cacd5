/*
 * Decides whether a gaming toast may be shown and records each showing in the current user's
 * registry, under a per-toast key plus one timestamp shared by all toasts. A toast is sent only if
 * it has been shown fewer than three times, no toast of any kind was shown in the last 24 hours,
 * and this toast was not shown in the last 7 days. The counter and both timestamps are written
 * only after the send callback reports success.
 */
using Evritra.Modern.Plugins.GameBooster;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Plugins.GameCommon;
using System;
using Evritra.Modern.Utilities.Services.Logging;
namespace Evritra.Modern.Plugins.GamingToast
{
    class ToastCondition
    {
        /// <summary>
        /// Stores the counter as the value key + "Times"; writing 3 is how the two NoShowing
        /// helpers block a toast for good.
        /// </summary>
        public static void SetToastTimes(string regpath, string key, int times)
        {
            RegistryHelper.GetInstance().SetRegistryData(Microsoft.Win32.Registry.CurrentUser, regpath, key + "Times", times);           
        }

        public static void NoShowingOffAlarmToast(string regpath)
        {
            SetToastTimes(regpath, "OffAlarm", 3);            
        }

        public static void NoShowingTipsToast(string regpath)
        {
            SetToastTimes(regpath, "FeatureTips", 3);
        }

        public static bool GameNotifyToast(string regpath, string key, Func<string, bool> SendRequest, string notificaitonId)
        {
            //Read No Showing Times in the registry
            int times = 0;
            RegistryHelper.GetInstance().GetRegistryInt(Microsoft.Win32.Registry.CurrentUser, regpath, key + "Times", ref times);
            times++;
            // Example: a stored count of 2 becomes 3 and passes; a stored 3, which is also what
            // the NoShowing helpers write, becomes 4 and blocks.
            if (times > 3)
            {
                return false;
            }

            //Read TimeStamp of the last toast shown
            string timestampValue = RegistryHelper.GetInstance().GetRegistryString(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Toast", "Times", returnString: true);
            if (timestampValue != string.Empty)
            {
                TimeSpan timespanNow = DateTime.Now - DateTime.Parse(timestampValue);
                if (timespanNow.TotalHours < 24)
                {
                    return false;
                }
            }

            //Read TimeStamp of this toast
            string notify = RegistryHelper.GetInstance().GetRegistryString(Microsoft.Win32.Registry.CurrentUser, regpath, key, returnString: true);
            if (notify != string.Empty)
            {
                TimeSpan timespanNow = DateTime.Now - DateTime.Parse(notify);
                if (timespanNow.TotalDays < 7)
                {
                    return false;
                }
            }

            Logger.Log(Logger.LogSeverity.Info, "GameNotifyToast SendRequest");

            // Timestamps are written as "yyyy-MM-dd HH:mm" so the DateTime.Parse calls above can
            // read them back. Nothing is written when the send fails, so a failed attempt neither
            // counts toward the limit nor starts a waiting period.
            if (SendRequest(notificaitonId) == true)
            {
                RegistryHelper.GetInstance().SetRegistryData(Microsoft.Win32.Registry.CurrentUser, regpath, key + "Times", times);
                RegistryHelper.GetInstance().SetRegistryData(Microsoft.Win32.Registry.CurrentUser, regpath, key, DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                RegistryHelper.GetInstance().SetRegistryData(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Toast", "Times", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                return true;
            }
            Logger.Log(Logger.LogSeverity.Info, "GameNotifyToast SendRequest return false");
            return false;
        }
    }
}
