/*
 * Runs a notification callback at most three times per key, with more than seven days between
 * runs. It keeps two registry values in the user's hive: key+"Times" holds the run count and key
 * holds the last run date as yyyy-MM-dd. Both values are written only when the callback returns
 * true, so a declined run uses up neither the count nor the wait.
 */
using Evritra.ImController.EventLogging.Model;
using System;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    class ConditionInvoke
    {
        public static void GameNotify(Func<UserEvent, bool> fun, UserEvent uservent, string regpath, string key)
        {
            int Times = 0;
            RegistryHelper.GetInstance().GetRegistryInt(Microsoft.Win32.Registry.CurrentUser, regpath, key+"Times", ref Times);

            // 次数验证
            Times = Times + 1;
            // A missing count reads as 0. A stored 3 becomes 4 here and the callback is skipped.
            if (Times > 3)
            {
                return;
            }

            // 时间验证
            var LastRunTime = RegistryHelper.GetInstance().GetRegistryString(Microsoft.Win32.Registry.CurrentUser, regpath, key, true);
            if (LastRunTime != "")
            {
                var LastRunTick = DateTime.Parse(LastRunTime);
                // The stored date has no time, so the span is measured from midnight. A run
                // recorded on the 1st blocks until the 9th, when Days first reaches 8.
                if ((DateTime.Now - LastRunTick).Days <= 7)
                {
                    return;
                }
            }

            // 开始进行处理
            if (fun.Invoke(uservent))
            {
                // Add the record
                RegistryHelper.GetInstance().SetRegistryData(Microsoft.Win32.Registry.CurrentUser, regpath, key + "Times", Times);
                RegistryHelper.GetInstance().SetRegistryData(Microsoft.Win32.Registry.CurrentUser, regpath, key, DateTime.Now.ToString("yyyy-MM-dd"));
            }
        }
    }
}
