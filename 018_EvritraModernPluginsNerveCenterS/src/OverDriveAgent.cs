/*
 * Exposes the overdrive feature through HardwareInfoFromWMI and wraps its answers in contract
 * types. When the single instance is first built, a background task records support as an
 * applicability tag under HKLM. It writes "true" when overdrive is supported and deletes the value
 * otherwise. The capability, status and set calls each query the WMI helper directly, with no
 * caching.
 */
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.OverDrive;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services;
using System.Threading.Tasks;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    class OverDriveAgent
    {
        private static OverDriveAgent g_instance = null;
        private static readonly object g_lockObj = new object();
        private HardwareInfoFromWMI hardinfoWMI;

        private OverDriveAgent()
        {
            hardinfoWMI = new HardwareInfoFromWMI();
            
            // Fire-and-forget: the constructor returns before the tag is written, and nothing here
            // awaits the task or observes its exceptions.
            Task.Run(() =>
            {
                if (hardinfoWMI.IsSupportOverDrive())
                {
                    RegistryHelper.GetInstance().SetRegistryData(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags", "System.Profile.Gaming.OverDrive", "true");
                }
                else
                {
                    RegistryHelper.GetInstance().DeleteRegValue(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags", "System.Profile.Gaming.OverDrive", true);
                }
            });

        }

        public static OverDriveAgent GetInstance()
        {
            if (g_instance == null)
            {
                lock (g_lockObj)
                {
                    if (g_instance == null)
                    {
                        g_instance = new OverDriveAgent();
                    }
                }
            }
            return g_instance;
        }

        /// <summary>
        /// Returns one capability entry keyed "overDriveFeature" whose value is the string "true"
        /// or "false", rechecked through WMI on every call.
        /// </summary>
        public CapabilityResponse IsSupportOverDrive()
        {
            CapabilityResponse capability = new CapabilityResponse();
            Capability capable = new Capability();
            capable.Key = "overDriveFeature";
            if (hardinfoWMI.IsSupportOverDrive())
            {
                capable.Value = "true";
            }
            else
            {
                capable.Value = "false";
            }
            capability.capabilityList.Add(capable);
            return capability;
        }

        public OverDriveStatus GetOverDriveStatus()
        {
            OverDriveStatus status = new OverDriveStatus
            {
                Status = hardinfoWMI.GetOverDriveStatus() == 1 ? true : false
            };
            return status;
        }

        public GamingZoneCommonResponse SetOverDriveStatus(OverDriveStatus setting)
        {
            GamingZoneCommonResponse response = new GamingZoneCommonResponse();
            // The helper's bool becomes the string "Success" or "Failed", the same convention the
            // overclock setters use.
            if (hardinfoWMI.SetOverDriveStatus(setting.Status))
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
