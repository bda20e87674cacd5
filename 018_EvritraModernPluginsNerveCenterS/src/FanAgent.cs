/*
 * Wraps a native fan-management library and a few per-user registry switches behind one lazily
 * created shared instance. Native entry points supply capability bits, the requested thermal mode,
 * the mode actually in effect, and game and intelligent sub-modes. The getters check raw integers
 * against ThermalStatus and fall back to its default value when a value is undefined. Switch
 * setters normalise text with StringCheck.CheckSwitch and write it under the current user's gaming
 * settings key; two of the three then notify ControlManager. Two public event lists let request
 * handlers subscribe callers to JSON SmartFanMode replies, and the trigger methods signal those
 * lists.
 */
using Evritra.Modern.Contracts.FanCooling;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.ImController.EventLogging;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Utilities.Services;
using ContractConstants = Evritra.Modern.Contracts.FanCooling.ContractConstants;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    internal class FanAgent
    {
        /// <summary>
        /// Returns a packed capability word: GetCapability reads the upper 16 bits as a
        /// thermal-mode version and the lower 16 bits as the supported-mode set.
        /// </summary>
        [DllImport("FanManagerModule.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public int IsSupport();

        [DllImport("FanManagerModule.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public void EventHandle(int nEvent);

        /// <summary>
        /// Takes the ThermalStatus and TriggerReason as plain integers; SetSettingStatus passes the
        /// result through unchanged, and the responder treats 1 as success.
        /// </summary>
        [DllImport("FanManagerModule.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public int SetSmartFan(int nModule, int caller);

        [DllImport("FanManagerModule.dll", EntryPoint = "GetSettingStatus", CallingConvention = CallingConvention.Cdecl)]
        static extern public int DLL_GetSettingStatus();

        [DllImport("FanManagerModule.dll", EntryPoint = "GetRealStatus", CallingConvention = CallingConvention.Cdecl)]
        static extern public int DLL_GetRealStatus();

        [DllImport("FanManagerModule.dll", EntryPoint = "EX_SetIntelligentSubMode", CallingConvention = CallingConvention.Cdecl)]
        static extern public int DLL_SetIntelligentSubMode(int mode);

        [DllImport("FanManagerModule.dll", EntryPoint = "EX_GetIntelligentSubMode", CallingConvention = CallingConvention.Cdecl)]
        static extern public int DLL_GetIntelligentSubMode();

        /// <summary>
        /// This import declares no calling convention, so the platform default applies; the game
        /// name is marshalled as a wide UTF-16 string.
        /// </summary>
        [DllImport("FanManagerModule.dll", EntryPoint = "EX_GetGameSubmode", CharSet = CharSet.Unicode)]
        static extern public int DLL_GetGameSubmode([MarshalAs(UnmanagedType.LPWStr)]string str);

        /// <summary>
        /// Paired with UnloadRequest: the constructor calls this one and the finalizer calls the
        /// other, and the returned bool of both is ignored.
        /// </summary>
        [DllImport("FanManagerModule.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public bool LoadRequest();

        [DllImport("FanManagerModule.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public bool UnloadRequest();

        /// <summary>
        /// Public so FanRequestResponder can register listeners on it with GetSettingStatusResponse
        /// as the reply builder; TriggerSettingStatusEvent signals it.
        /// </summary>
        public readonly EventResponseList _settingStatusEvent = new EventResponseList("TheramlSettingStatusEvent", ContractConstants.Get.DataTypeSmartFanInfo,
                                                                                      ContractConstants.Get.ContractVersion);
        /// <summary>
        /// Counterpart for the mode actually in effect; listeners get GetRealStatusResponse output,
        /// and TriggerRealStatusEvent signals it.
        /// </summary>
        public readonly EventResponseList _realStatusEvent = new EventResponseList("TheramlRealStatusEvent", ContractConstants.Get.DataTypeSmartFanInfo,
                                                                                    ContractConstants.Get.ContractVersion);
        /// <summary>
        /// Read once at construction; when true, GetRealStatus returns the requested setting
        /// instead of querying the native real status.
        /// </summary>
        bool m_IsDeskTop;
        private FanAgent()
        {
            // Runs first, once per instance, so the load request comes before any other native
            // call made through GetInstance.
            LoadRequest();
            m_IsDeskTop = HardwareInfoFromWMI.IsDesktop();
        }
        ~FanAgent()
        {
            // Runs when the runtime finalizes the shared instance and releases the load taken in
            // the constructor.
            UnloadRequest();
        }

        public int GetGameSubmode(string gameName)
        {
            // The native code chooses the sub-mode; the raw integer is returned with no range
            // check.
            int status = DLL_GetGameSubmode(gameName);
            return status;
        }

        public bool SetIntelligentSubMode(int status)
        {
            // Only an exact native return of 1 counts as success; 0, a negative value or any other
            // value gives false.
            if (DLL_SetIntelligentSubMode(status) != 1)
            {
                return false;
            }

            return true;

        }

        public string GetIntelligenceAutoSwitch()
        {
            string switchStatus = RegistryHelper.GetInstance().
                GetRegistryString(Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Setting", "IntelligenceAutoGameStatus", true);
            // The raw registry text goes through the same CheckSwitch normalisation that the
            // setter applies before writing.
            return StringCheck.CheckSwitch(switchStatus);
        }

        public bool SetIntelligenceAutoSwitch(string status)
        {
            // Normalised before writing, matching how GetIntelligenceAutoSwitch reads the value
            // back.
            status = StringCheck.CheckSwitch(status);
            bool result = RegistryHelper.GetInstance().SetRegistryData(Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Setting", "IntelligenceAutoGameStatus", status);
            // ControlManager is notified after the write whether or not the write succeeded; only
            // the write result is returned.
            ControlManager.getInstance().HandleEvent(PluginControl.EventType.IntelligenceAutoSwitch);

            return result;
        }

        public string GetPerformanceOCSwitch()
        {
            string switchStatus = RegistryHelper.GetInstance().
                GetRegistryString(Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Setting", "PerformanceOCStatus", true);
            return StringCheck.CheckSwitch(switchStatus);
        }

        public bool SetPerformanceOCSwitch(string status)
        {
            bool result = RegistryHelper.GetInstance().SetRegistryData(Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Setting", 
                "PerformanceOCStatus", StringCheck.CheckSwitch(status));
            // As with the intelligence switch, ControlManager hears of the change regardless of
            // the write result.
            ControlManager.getInstance().HandleEvent(PluginControl.EventType.PerFormanceOC);
            return result;
        }

        public string GetThermalModeAutoSwitch()
        {
            string switchStatus = RegistryHelper.GetInstance().
                GetRegistryString(Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Setting", "ThermalModeAutoStatus", true);
            return StringCheck.CheckSwitch(switchStatus);
        }

        public bool SetThermalModeAutoSwitch(string status)
        {
            // Unlike the other two setters, this one only writes and raises no ControlManager
            // event.
            return RegistryHelper.GetInstance().SetRegistryData(Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Setting", "ThermalModeAutoStatus", StringCheck.CheckSwitch(status));
        }

        public CapabilityResponse GetCapability()
        {
            CapabilityResponse response = new CapabilityResponse();
            int plugincapability = IsSupport();
            // The arithmetic shift keeps the upper 16 bits; a word with the sign bit set gives a
            // negative version, so no capabilities are added.
            int thermalmodeVersion = plugincapability >> 16;
            // Shifting down and back up clears the lower bits, and XOR with the original then
            // leaves only those lower 16 bits. Example: 0x00020005 gives version 2 and supported
            // set 5.
            int supportTTM = ((plugincapability >> 16) << 16) ^ plugincapability;
            // With a version of 0 or less, the response carries an empty capability list.
            if (thermalmodeVersion > 0)
            {
                // true.ToString() is "True", so ToLower yields "true".
                response.capabilityList.Add(new Capability() { Key = "SmartFanfeature", Value = true.ToString().ToLower() });
                response.capabilityList.Add(new Capability() { Key = "ThermalModeVersion", Value = thermalmodeVersion.ToString() });
                response.capabilityList.Add(new Capability() { Key = "SupporttedThermalMode", Value = supportTTM.ToString() });
            }
            return response;
        }

        public int SetSettingStatus(ThermalStatus status, TriggerReason caller)
        {
            int rtn = SetSmartFan((int)status, (int)caller);
            return rtn;
        }

        public ThermalStatus GetSettingStatus()
        {
            int status = DLL_GetSettingStatus();
            // Raw values outside ThermalStatus collapse to default(ThermalStatus), the enum's zero
            // value, so callers cannot tell an undefined reading from that member.
            if (Enum.IsDefined(typeof(ThermalStatus), status))
            {
                return (ThermalStatus)status;
            }
            //status is undefined
            return default(ThermalStatus);
        }

        public string GetSettingStatusResponse()
        {
            // Unlike GetSettingStatus, this serializes the raw integer without the IsDefined
            // check, so an undefined native value reaches the reply as it is.
            int status = DLL_GetSettingStatus();

            SmartFanMode response = new SmartFanMode();
            List<GamingCommonListItem> gamingCommonListItems = new List<GamingCommonListItem>();
            gamingCommonListItems.Add(CreateGamingCommonListItem("SmartMode", status.ToString()));
            response.GamingCommonListItem = gamingCommonListItems.ToArray();

            return Serializer.Serialize(response);
        }

        public TriggerReason GetCaller()
        {
            // Starts at 0; if the read leaves it untouched, the method returns (TriggerReason)0
            // either way, since default(TriggerReason) is also 0.
            int caller = 0;
            // Read from the machine-wide hive, not the current-user key that the switches use.
            RegistryHelper.GetInstance().GetRegistryInt(Registry.LocalMachine, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Event\\FanManagerPlugin\\ThermalModeReason",
                 "Caller", ref caller);
            if (Enum.IsDefined(typeof(TriggerReason), caller))
            {
                return (TriggerReason)caller;
            }
            return default(TriggerReason);
        }

        public ThermalStatus GetLastSettingStatus()
        {
            // Same zero start and fallback as GetCaller; this reads the last mode recorded under
            // the SmartFanModeEvent key rather than asking the native module.
            int status = 0;
            RegistryHelper.GetInstance().GetRegistryInt(Registry.LocalMachine, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Event\\FanManagerPlugin\\SmartFanModeEvent", "SmartFanMode", ref status);
            if (Enum.IsDefined(typeof(ThermalStatus), status))
            {
                return (ThermalStatus)status;
            }
            return default(ThermalStatus);
        }

        public ThermalStatus GetRealStatus()
        {
            // On desktops the requested setting is returned as the real status, and
            // DLL_GetRealStatus is never called.
            if(m_IsDeskTop)
            {
                return GetSettingStatus();
            }
            int status = DLL_GetRealStatus();
            if (Enum.IsDefined(typeof(ThermalStatus), status))
            {
                return (ThermalStatus)status;
            }
            //status is undefined
            return default(ThermalStatus);
        }

        public string GetRealStatusResponse()
        {
            SmartFanMode response = new SmartFanMode();
            List<GamingCommonListItem> gamingCommonListItems = new List<GamingCommonListItem>();
            // Goes through GetRealStatus, so the reply carries a checked value and follows the
            // desktop path, unlike GetSettingStatusResponse, which sends the raw native integer.
            int status = (int)GetRealStatus();
            gamingCommonListItems.Add(CreateGamingCommonListItem("SmartMode", status.ToString()));
            response.GamingCommonListItem = gamingCommonListItems.ToArray();
            return Serializer.Serialize(response);

        }

        public GamingCommonListItem CreateGamingCommonListItem(string key, string value)
        {
            GamingCommonListItem item = new GamingCommonListItem();
            item.Key = key;
            item.Value = value;
            return item;
        }

        public void TriggerSettingStatusEvent()
        {
            // Signals the list on which RegisterSettingStatusChangeEventAsync registers listeners
            // with GetSettingStatusResponse as their builder.
            _settingStatusEvent.SetEvent();
        }

        public void TriggerRealStatusEvent()
        {
            _realStatusEvent.SetEvent();
        }

        private static FanAgent g_instance = null;
        private static object g_lockObj = new Object();
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both saw null from building two instances and
        /// calling LoadRequest twice.
        /// </summary>
        public static FanAgent GetInstance()
        {
            if (g_instance == null)
            {
                lock (g_lockObj)
                {
                    if (g_instance == null)
                    {
                        g_instance = new FanAgent();
                    }
                }
            }

            return g_instance;

        }
    }
}
