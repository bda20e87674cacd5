using System;
using System.Linq;
using System.Management;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.NerveCenterUPlugin
{
    /// <summary>
    /// Tells whether a gaming accessory (an external mouse or keyboard, on USB or HID) is attached.
    /// </summary>
    internal class AccessoryAgent
    {
        private static readonly AccessoryAgent g_instance = new AccessoryAgent();

        public static AccessoryAgent GetInstance()
        {
            return g_instance;
        }

        public bool IsSupportAccessory()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(@"root\cimv2", "SELECT * FROM Win32_PnPEntity"))
                {
                    return searcher.Get().Cast<ManagementBaseObject>().Any(device =>
                        (string.Equals(Convert.ToString(device["PNPClass"]), "Mouse", StringComparison.OrdinalIgnoreCase) ||
                         string.Equals(Convert.ToString(device["PNPClass"]), "Keyboard", StringComparison.OrdinalIgnoreCase)) &&
                        (Convert.ToString(device["DeviceID"]).StartsWith(@"USB\", StringComparison.OrdinalIgnoreCase) ||
                         Convert.ToString(device["DeviceID"]).StartsWith(@"HID\", StringComparison.OrdinalIgnoreCase)));
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "IsSupportAccessory failed: {0}", ex.Message);
                return false;
            }
        }
    }
}
