/*
 * Reports whether an Intel Online Connect installation key with a Version value exists under the
 * local machine hive, reading the default registry view, which for a 32-bit process on 64-bit
 * Windows is the redirected 32-bit view.
 */
using Microsoft.Win32;
using System;

namespace ElbeDex.SecurityCenter.Services.IntelOnlineConnect
{
    class IntelOnlineConnectHelper
    {
        private static string iocInstallationKey = @"SOFTWARE\Intel\Online Connect";
        public static bool CheckIfIntelOnlineConnectInstalled()
        {
            bool installed = false;

            RegistryView registryView = RegistryView.Default;
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
            using (RegistryKey onlineConnectKey = key.OpenSubKey(iocInstallationKey))
            {
                // OpenSubKey returns null for an absent key, and a key that has no Version value
                // still counts as not installed.
                if (onlineConnectKey != null && onlineConnectKey.GetValue("Version") != null)
                    installed = true;
            }
            
            return installed;
        }
    }
}
