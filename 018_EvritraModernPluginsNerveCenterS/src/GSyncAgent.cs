/*
 * Reads and changes the G-Sync setting through one WMI hardware helper, translating between the
 * numeric WMI value and the contract's "on"/"off" strings. GetInstance lazily creates the single
 * agent, and its constructor creates the helper, so every caller shares that helper.
 * IsSupportGSync turns the WMI support check into a capability flag. GetGSyncStatus reads 1 as
 * off, and SetGSyncStatus writes 0 for on and 1 otherwise.
 */
using System;
using Evritra.Modern.Contracts;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.GSync;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    internal class GSyncAgent
    {
        private HardwareInfoFromWMI hardinfoWMI;
        private static GSyncAgent g_gsyncagent = null;
        private static object g_lockObj = new object();
        private GSyncAgent()
        {
            hardinfoWMI = new HardwareInfoFromWMI();
        }

        /// <summary>
        /// Double-checked creation: the outer test skips the lock once the agent exists, and the
        /// inner test stops two racing first callers from each building an agent.
        /// </summary>
        public static GSyncAgent GetInstance()
        {
            if (g_gsyncagent == null)
            {
                lock (g_lockObj)
                {
                    if (g_gsyncagent == null)
                    {
                        g_gsyncagent = new GSyncAgent();
                    }
                }
            }

            return g_gsyncagent;
        }

        public CapabilityResponse IsSupportGSync()
        {
            var capabilityResponse = new CapabilityResponse();
            CapabilityType capability = CapabilityType.None;
            if (hardinfoWMI.IsSupportGSync())
            {
                capability |= CapabilityType.GSyncfeature;
            }
            capabilityResponse.Capabilities = capability;
            return capabilityResponse;
        }

        public GSyncStatus GetGSyncStatus()
        {
            var tmpResponse = new GSyncStatus();
            tmpResponse.GSyncStatusSetting = new GSyncStatusSetting();
            // Only a WMI value of exactly 1 reads as "off"; 0 or any other value reports "on".
            tmpResponse.GSyncStatusSetting.Status = hardinfoWMI.GetGSyncStatus() == 1 ? "off" : "on";
            return tmpResponse;
        }

        public GamingZoneCommonResponse SetGSyncStatus(GSyncStatus setting)
        {
            var response = new GamingZoneCommonResponse();
            uint status = 1; //Default off

            // The match ignores case, so "On" or "ON" writes 0, while "off", an empty string or
            // any other text leaves 1.
            if (string.Equals(setting.GSyncStatusSetting.Status, "on", StringComparison.CurrentCultureIgnoreCase))
            {
                status = 0;
            }
            if (hardinfoWMI.SetGSyncStatus(status))
            {
                response.Didsuccess = "Success";
            }
            else
            {
                response.Didsuccess = "Failed";
            }
            return response;
        }
    }
}
