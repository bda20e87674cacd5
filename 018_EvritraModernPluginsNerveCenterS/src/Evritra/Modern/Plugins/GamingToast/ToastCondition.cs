/*
 * Limits how often gaming toasts appear by keeping per-toast counts and timestamps under
 * HKEY_CURRENT_USER. GameNotifyToast checks these limits, calls the supplied sender, and records
 * the show only when the sender returns true. The NoShowing methods set a toast's count to the
 * limit so that it is not shown again.
 */
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Win32;
using System;

namespace Evritra.Modern.Plugins.GamingToast
{
    class ToastCondition
    {
        /// <summary>
        /// Writes times to the value named key plus "Times", the same value GameNotifyToast reads
        /// as its show count.
        /// </summary>
        public static void SetToastTimes(string regpath, string key, int times)
        {
            RegistryHelper.GetInstance().SetRegistryData(Registry.CurrentUser, regpath, key + "Times", times);
        }

        public static void NoShowingOffAlarmToast(string regpath)
        {
            SetToastTimes(regpath, "OffAlarm", 3);
        }

        public static void NoShowingTipsToast(string regpath)
        {
            SetToastTimes(regpath, "FeatureTips", 3);
        }

        public static bool GameNotifyToast(string regpath, string key, Func<string, bool> SendRequest, string notificaitonId )
        {
            int times = 0;
            // Example: a stored count of 2 becomes 3 and passes. A stored 3, as written by
            // NoShowingOffAlarmToast or NoShowingTipsToast, becomes 4 and the toast is refused.
            // Each toast therefore shows at most three times.
            RegistryHelper.GetInstance().GetRegistryInt(Registry.CurrentUser, regpath, key + "Times", ref times);
            times++;
            if (times > 3)
            {
                return false;
            }
            // The shared Times value under the common Toast key holds the time of the last toast
            // of any kind, so toasts are at least 24 hours apart. An empty result skips this
            // check.
            string toastTimes = RegistryHelper.GetInstance().GetRegistryString(Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Toast", "Times", true);
            if (toastTimes != string.Empty)
            {
                var subtime = DateTime.Now - DateTime.Parse(toastTimes);
                if (subtime.TotalHours < 24)
                {
                    return false;
                }
            }
            // The per-toast timestamp stored under key makes the same toast wait at least 7 days
            // between shows.
            string regData = RegistryHelper.GetInstance().GetRegistryString(Registry.CurrentUser, regpath, key, true);
            if (regData != string.Empty)
            {
                var tim = DateTime.Now - DateTime.Parse(regData);
                if (tim.TotalDays < 7)
                {
                    return false;
                } 
            }
            Logger.Log(Logger.LogSeverity.Info, "GameNotifyToast SendRequest");
            if (SendRequest(notificaitonId))
            {
                // The count and both timestamps are written only after a successful send, so a
                // failed send leaves every limit unchanged. The minute-precision format is what
                // DateTime.Parse reads back above.
                RegistryHelper.GetInstance().SetRegistryData(Registry.CurrentUser, regpath, key + "Times", times);
                RegistryHelper.GetInstance().SetRegistryData(Registry.CurrentUser, regpath, key, DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                RegistryHelper.GetInstance().SetRegistryData(Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Toast", "Times", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                return true;
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Info, "GameNotifyToast SendRequest return false");
            }
            
            return false;
        }
    }
}
