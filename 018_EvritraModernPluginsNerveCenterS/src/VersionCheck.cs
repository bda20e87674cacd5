/*
 * Singleton that reports on an installed app package. It finds the package version through the
 * Windows PackageManager and checks two per-app storage keys under the current user to see whether
 * the release or beta build is present. It also records the last version seen in the registry, so
 * IsVersionChanged can detect an upgrade across a fixed version. InitInstallValue caches the
 * presence check in a flag that SetInstallValue can override.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Windows.Management.Deployment;
using Evritra.Modern.Contracts.GameDetect;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    class VersionCheck
    {
        private static VersionCheck g_Agent = null;
        private static object g_lockObj = new object();
        /// <summary>
        /// Cached presence flag, which GetInstallValue returns without re-checking the registry.
        /// </summary>
        private bool m_isInstalled = false;
        
        private VersionCheck()
        {
        }

        public Version GetPackageInstalledVersion(string packageFamilyName)
        {
            Version installVersion = new Version("0.0.0.0");
            try
            {
                PackageManager packageManager = new PackageManager();

                var packages = packageManager.FindPackages(packageFamilyName);

                foreach (var p in packages)
                {
                    installVersion = new Version(p.Id.Version.Major, p.Id.Version.Minor, p.Id.Version.Build, p.Id.Version.Revision);
                    if (installVersion > new Version("0.0.0.0")) break;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }
            return installVersion;
        }

        public bool IsVersionChanged()
        {
            //* get pre version from registry file
            string preVersion = RegistryHelper.GetInstance().GetRegistryString(Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data", "UWPV", true);
            Version nowVersion = GetVantageVersion();
            Logger.Log(Logger.LogSeverity.Info, "ControlManager PreVersion{0} NowVersion{1}", preVersion, nowVersion.ToString());
            // True only when a stored earlier version exists, is below 10.1908.0.0, and the
            // current version is at or above it. For example, stored 10.1907.5.0 with current
            // 10.1908.1.0 gives true, while an empty value on first run gives false. A stored
            // string that Version can't parse throws out of this method.
            if (preVersion != "" && preVersion != "0.0.0.0" && new Version(preVersion) < new Version("10.1908.0.0") && nowVersion >= new Version("10.1908.0.0"))
            {
                RegistryHelper.GetInstance().SetRegistryData(Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data", "UWPV", nowVersion.ToString());
                return true;
            }
            else
            {
                // Both branches store the current version, so a second call after the crossing
                // compares against the new value and returns false.
                RegistryHelper.GetInstance().SetRegistryData(Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data", "UWPV", nowVersion.ToString());
                return false;
            }
        }
        /// <summary>
        /// True if either the release or the beta storage key exists under the current user.
        /// </summary>
        public bool CheckVantage()
        {
            if (IsVantageExist() || IsVantageBetaExist())
            {
                return true;
            }
            return false;
        }

        public bool IsVantageExist()
        {
            RegistryHelper.GetInstance().RestUserSID();
            string sPath_Vantage = @"SOFTWARE\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppContainer\Storage\e046963f.lenovocompanion_k1h2ywk1493x8";
            if (RegistryHelper.GetInstance().IsRegistryKeyExist(Registry.CurrentUser, sPath_Vantage))
            {
                return true;
            }
            return false;
        }

        public bool IsVantageBetaExist()
        {
            RegistryHelper.GetInstance().RestUserSID();
            string sPath_Beta = @"SOFTWARE\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppContainer\Storage\e046963f.lenovocompanionbeta_k1h2ywk1493x8";
            if (RegistryHelper.GetInstance().IsRegistryKeyExist(Registry.CurrentUser, sPath_Beta))
            {
                return true;
            }
            return false;
        }

        public Version GetVantageVersion()
        {
            // This method and GetVantageBetaVersion differ only in the family name they pass on.
            string packageFamilyName = "E046963F.EvritraCompanion_k1h2ywk1493x8";
            return GetPackageInstalledVersion(packageFamilyName);
        }

        public Version GetVantageBetaVersion()
        {
            string packageFamilyName = "E046963F.EvritraCompanionBeta_k1h2ywk1493x8";
            return GetPackageInstalledVersion(packageFamilyName);
        }
        public void SetInstallValue(bool isInstalled)
        {
            m_isInstalled = isInstalled;
        }
        public bool GetInstallValue()
        {
            return m_isInstalled;
        }
        public void InitInstallValue()
        {
            m_isInstalled = CheckVantage();
        }

        /// <summary>
        /// Uses the same double-checked locking as QuickSettingAgent, so only the first caller
        /// through the lock constructs the instance.
        /// </summary>
        public static VersionCheck GetInstance()
        {
            if (g_Agent == null)
            {
                lock (g_lockObj)
                {
                    if (g_Agent == null)
                    {
                        g_Agent = new VersionCheck();
                    }
                }
            }

            return g_Agent;
        }
    }
}
