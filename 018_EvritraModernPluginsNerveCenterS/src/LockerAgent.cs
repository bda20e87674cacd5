/*
 * Exposes a native key-locker module for touchpad and Windows-key locking through one lazily
 * created shared instance. The instance's lifetime is bracketed by LoadRequest in the constructor
 * and UnloadRequest in the finalizer. Queries decode the native ints as bit flags into enum flags
 * or On/Off strings, and setters report Success only when the native call returns 1.
 * TriggerChangeEvent signals an event list whose KeyLockInformation payload
 * GetLockerStatusChangeResponse can build.
 */
using Evritra.Modern.CoreTypes;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Management;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using Evritra.Modern.Contracts.Locker;
using Evritra.Modern.Contracts;
using ContractConstants = Evritra.Modern.Contracts.Locker.ContractConstants;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    class LockerAgent
    {
        private static LockerAgent g_instance = null;
        private static object g_lockObj = new object();

        #region DLL Import

        /// <summary>
        /// The native entry points bind on first call, so a missing KeyLockerModule.dll shows up as
        /// an exception at that call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("KeyLockerModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int IsSupportKeyLock();

        [System.Runtime.InteropServices.DllImport("KeyLockerModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int SetLockStatus(int status);

        [System.Runtime.InteropServices.DllImport("KeyLockerModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int GetLockStatus();

        [System.Runtime.InteropServices.DllImport("KeyLockerModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int SetAutoStatus(int status);

        [System.Runtime.InteropServices.DllImport("KeyLockerModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int GetAutoStatus();

        [System.Runtime.InteropServices.DllImport("KeyLockerModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void EventHandle(int nEvent);

        [System.Runtime.InteropServices.DllImport("KeyLockerModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool LoadRequest();

        [System.Runtime.InteropServices.DllImport("KeyLockerModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool UnloadRequest();


        #endregion DLL Import

        public readonly EventResponseList m_LockerStatusChangeEvent = new EventResponseList("LockerStatusChangeEvent", ContractConstants.Get.DataTypeKeyLockInformation, ContractConstants.Get.ContractVersion);


        private LockerAgent()
        {

            LoadRequest();


        }

        /// <summary>
        /// Runs on the finalizer thread when the instance is collected, pairing UnloadRequest with
        /// the constructor's LoadRequest.
        /// </summary>
        ~LockerAgent()
        {
            UnloadRequest();
        }

        public void AgentEventHandle(PluginControl.EventType eventtype)
        {
            EventHandle((int)eventtype);
        }
        public CapabilityResponse GetCapability()
        {
            CapabilityResponse response = new CapabilityResponse();

            try
            {
                int m_IsSupportLock = IsSupportKeyLock();
                CapabilityType capabilityType = CapabilityType.None;
                // Bit 0x01 means touchpad lock and bit 0x02 means Windows-key lock. For example, a
                // return of 3 sets both flags, 2 sets only WinKeyLockfeature, and 0 leaves None.
                if ((m_IsSupportLock & 0x01) == 0x01)
                {
                    capabilityType |= CapabilityType.Touchpadlockfeature;
                }
                if ((m_IsSupportLock & 0x02) == 0x02)
                {
                    capabilityType |= CapabilityType.WinKeyLockfeature;
                }

                // Set the capability registry  
                response.Capabilities = capabilityType;
                // Capabilities is assigned before this write, so a registry failure is logged but
                // the decoded flags are still returned. Valid=1 is written whatever flags were
                // found.
                RegistryHelper.GetInstance().SetRegistryData(Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey\AntiMisoperationTouch", "Valid", 1);
                

            }
            catch (Exception ex)
            {
                // If IsSupportKeyLock throws, the response keeps its default Capabilities and the
                // registry value is not written.
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }

            return response;
        }

        public GamingZoneCommonResponse SetAutoButtonStatus(int nstatus)
        {
            // Only a native result of exactly 1 maps to Success; every other value maps to Failed.
            // Exceptions from the native call are not caught and reach the caller.
            int result = SetAutoStatus(nstatus);

            return new GamingZoneCommonResponse()
            {
                Didsuccess = result == 1 ? "Success" : "Failed"
            };
        }


        public CommonAutoStatusInformation GetAutoButtonStatus()
        {
            int nStatus = GetAutoStatus();
            return new CommonAutoStatusInformation()
            {
                IsStart = nStatus == 1 ? "On" : "Off"
            };
        }

        public GamingZoneCommonResponse SetLock(int status)
        {
            var result = SetLockStatus(status);

            return new GamingZoneCommonResponse()
            { 
                Didsuccess = result == 1 ? "Success" : "Failed"
            };
        }

        public KeyLockInformation GetLock()
        {
            int nStatus = GetLockStatus();

            string tpStatus = "Off";
            string winStatus = "Off";
            // Uses the same bit layout as the capability mask. A status of 2 gives TPstatus Off
            // and WinKeystatus On, and 3 turns both On.
            if ((nStatus & 0x01) == 0x01)
            {
                tpStatus = "On";
            }
            if ((nStatus & 0x02) == 0x02)
            {
                winStatus = "On";
            }

            return new KeyLockInformation()
            {
                TPstatus = tpStatus,
                WinKeystatus = winStatus
            };
        }


        public string GetLockerStatusChangeResponse()
        {
            var ss = GetLock();

            return Serializer.Serialize<KeyLockInformation>(ss);
        }

        public void TriggerChangeEvent()
        {
            m_LockerStatusChangeEvent.SetEvent();
        }

        public static LockerAgent GetInstance()
        {

            // The outer test skips the lock once the instance exists. The inner test keeps two
            // threads that both saw null from each constructing an agent and calling LoadRequest.
            if (g_instance == null)
            {
                lock (g_lockObj)
                {
                    if (g_instance == null)
                    {
                        g_instance = new LockerAgent();
                    }
                }
            }

            return g_instance;
        }
    }
}
