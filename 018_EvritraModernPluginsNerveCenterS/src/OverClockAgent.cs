/*
 * Passes overclocking requests to OverClockHelper.dll, which is loaded by reflection from the
 * gaming plugin folder when the single instance is first built. The constructor creates one helper
 * object and caches a MethodInfo for each helper operation. Each public helper-backed method
 * checks that object; if it is missing, the method logs and returns a fresh default result,
 * otherwise it invokes the cached method and casts the result. GetOCStatus overwrites the memory
 * fields of the helper's answer using a second call to GetMemOCStatus. The two CPU setters first
 * require VersionCheck to report true. Auto-enable state lives in a current-user registry value.
 */
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.OverClock;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Reflection;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    class OverClockAgent
    {
        /// <summary>
        /// Single instance created lazily by GetInstance under the lock object below.
        /// </summary>
        private static OverClockAgent g_ocagent = null;
        private static object g_oclockObj = new object();

        private Assembly m_Amy = null;
        private MethodInfo m_methodCapability = null;
        private MethodInfo m_methodGetOCStatus = null;
        private MethodInfo m_methodGetCPUGPUTemp = null;
        private MethodInfo m_methodGetMemInfo = null;
        private MethodInfo m_methodGetMemOCStatus = null;
        private MethodInfo m_methodSetMemOCStatus = null;
        private MethodInfo m_methodSetOCStatus = null;
        private MethodInfo m_methodSetOCParameters = null;
        private MethodInfo m_methodGetOCParameters = null;
        private MethodInfo m_methodGetXtuServiceStatus = null;

        /// <summary>
        /// Null when loading the helper failed, and every helper-backed method checks it before
        /// use. The MethodInfo fields are not checked, so a name GetMethod did not find leads to a
        /// NullReferenceException when invoked.
        /// </summary>
        private object m_Helperobj = null;
        /// <summary>
        /// Recomputed from the MemOCfeature flag on each successful GetCapability call; it stays
        /// false until then.
        /// </summary>
        private bool m_isSupportMemOC = false;
        /// <summary>
        /// Public event list keyed to the overclock status data type and contract version;
        /// TriggerOCChangeEvent signals it.
        /// </summary>
        public readonly EventResponseList m_OCStatusChangeEvent = new EventResponseList("OCStatusChangeEvent", Evritra.Modern.Contracts.OverClock.ContractConstants.Get.DataTypeOverClockSetStatus, Evritra.Modern.Contracts.OverClock.ContractConstants.Get.ContractVersion);

        /// <summary>
        /// Any failure, such as a missing file, missing type or failing constructor, is caught and
        /// logged. The remaining fields keep whatever values were set before the failure, so
        /// m_Helperobj stays null when instance creation never completed.
        /// </summary>
        private OverClockAgent()
        {
            try
            {
                string Path = PathConstants.Get.GamingPluginFolder + "OverClockHelper.dll";
                m_Amy = Assembly.LoadFrom(Path);
                var OverClockHelperType = m_Amy.GetType("Evritra.Modern.Plugins.NerveCenterSPlugin.OverClockHelper");
                m_Helperobj = Activator.CreateInstance(OverClockHelperType);

                m_methodCapability = OverClockHelperType.GetMethod("GetCapability");
                m_methodGetOCStatus = OverClockHelperType.GetMethod("GetOCStatus");
                m_methodSetOCStatus = OverClockHelperType.GetMethod("SetOCStatus");
                m_methodGetCPUGPUTemp = OverClockHelperType.GetMethod("GetCPUGPUTemp");
                m_methodGetMemInfo = OverClockHelperType.GetMethod("GetMemInfo");
                m_methodGetMemOCStatus = OverClockHelperType.GetMethod("GetMemOCStatus");
                m_methodSetMemOCStatus = OverClockHelperType.GetMethod("SetMemOCStatus");
                m_methodGetXtuServiceStatus = OverClockHelperType.GetMethod("GetDriverStatus");
                m_methodSetOCParameters = OverClockHelperType.GetMethod("SetOCParameters");
                m_methodGetOCParameters = OverClockHelperType.GetMethod("GetOCParameters");
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Load OverClockHelper.dll failed! err={0}", ex.Message);
            }
        }

        /// <summary>
        /// The second null check inside the lock stops two threads that both saw null from each
        /// building an instance and loading the assembly twice.
        /// </summary>
        public static OverClockAgent GetInstance()
        {
            if (g_ocagent == null)
            {
                lock (g_oclockObj)
                {
                    if (g_ocagent == null)
                    {
                        g_ocagent = new OverClockAgent();
                    }
                }
            }
            return g_ocagent;
        }

        public Evritra.Modern.Contracts.GameCommon.CapabilityResponse GetCapability()
        {
            ReservedInformation info = null;
            CapabilityResponse cap = new CapabilityResponse();
            if (m_Helperobj == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "m_Helperobj is null");
                return cap;
            }
            // Called with a null ReservedInformation inside a one-element array, so the helper
            // receives a single null argument.
            cap = (Evritra.Modern.Contracts.GameCommon.CapabilityResponse)(m_methodCapability.Invoke(m_Helperobj, new object[] { info }));
            // Bitwise test: for example, Capabilities holding MemOCfeature together with other
            // flags still gives true.
            m_isSupportMemOC = ((cap.Capabilities & CapabilityType.MemOCfeature) == CapabilityType.MemOCfeature);
            return cap;
        }

        public DriverStatus GetXtuStatus()
        {
            DriverStatus info = new DriverStatus();
            if (m_Helperobj == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "m_Helperobj is null");
                return info;
            }
            // Passing a null argument array invokes the helper's parameterless GetDriverStatus.
            info = (DriverStatus)(m_methodGetXtuServiceStatus.Invoke(m_Helperobj, null as object[]));
            return info;
        }

        public Evritra.Modern.Contracts.OverClock.OverClockSetStatus GetOCStatus(ReservedInformation info)
        {
            OverClockSetStatus ocStatus = new OverClockSetStatus();
            if (m_Helperobj == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "m_Helperobj is null");
                return ocStatus;
            }
            ocStatus = (OverClockSetStatus)(m_methodGetOCStatus.Invoke(m_Helperobj, new object[] { info }));
            // The memory frequency fields from the helper are replaced with "0". The memory mode
            // comes from a separate GetMemOCStatus call, so one status request makes two
            // reflection calls.
            ocStatus.MemMaxNormalFrequency = "0";
            ocStatus.MemMaxOCFrequency = "0";
            ocStatus.MemCurrentFrequency = "0";
            ocStatus.MemoryOCMode = GetMemOCStatus().OCMode;
            return ocStatus;
        }

        public GamingZoneCommonResponse SetOCStatus(OverClockSetRequest info)
        {
            GamingZoneCommonResponse result = new GamingZoneCommonResponse();
            Logger.Log(Logger.LogSeverity.Info, "OverClock SetOCStatus m_VantageInstalled =" + VersionCheck.GetInstance().GetInstallValue().ToString());
            // When VersionCheck reports false, the default response is returned without calling
            // the helper; its Didsuccess is never assigned on this path.
            if (VersionCheck.GetInstance().GetInstallValue() == false)
            {
                return result;
            }
            if (m_Helperobj == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "m_Helperobj is null");
                return result;
            }
            result = (GamingZoneCommonResponse)(m_methodSetOCStatus.Invoke(m_Helperobj, new object[] { info }));
            return result;
        }

        public OverClockParameterList GetOCParameters(ReservedInformation info)
        {
            OverClockParameterList list = new OverClockParameterList();
            if (m_Helperobj == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "m_Helperobj is null");
                return list;
            }
            list = (OverClockParameterList)(m_methodGetOCParameters.Invoke(m_Helperobj, new object[] { info }));
            return list;
        }

        public GamingZoneCommonResponse SetOCParameters(OverClockParameterList info)
        {
            Logger.Log(Logger.LogSeverity.Info, "OverClock SetOCParameters m_VantageInstalled =" + VersionCheck.GetInstance().GetInstallValue().ToString());
            GamingZoneCommonResponse result = new GamingZoneCommonResponse();
            if (VersionCheck.GetInstance().GetInstallValue() == false)
            {
                return result;
            }
            if (m_Helperobj == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "m_Helperobj is null");
                return result;
            }
            result = (GamingZoneCommonResponse)(m_methodSetOCParameters.Invoke(m_Helperobj, new object[] { info }));
            return result;
        }

        /// <summary>
        /// Unlike SetOCStatus and SetOCParameters, this memory setter has no VersionCheck gate and
        /// goes straight to the helper.
        /// </summary>
        public GamingZoneCommonResponse SetMemOCStatus(OverClockSetRequest info)
        {
            GamingZoneCommonResponse result = new GamingZoneCommonResponse();
            if (m_Helperobj == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "m_Helperobj is null");
                return result;
            }
            result = (GamingZoneCommonResponse)(m_methodSetMemOCStatus.Invoke(m_Helperobj, new object[] { info }));
            return result;
        }

        public OverClockMemoryOCStatus GetMemOCStatus()
        {
            OverClockMemoryOCStatus info = new OverClockMemoryOCStatus();
            if (m_Helperobj == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "m_Helperobj is null");
                return info;
            }
            info = (OverClockMemoryOCStatus)(m_methodGetMemOCStatus.Invoke(m_Helperobj, null as object[]));
            return info;
        }

        /// <summary>
        /// Produces the serialized payload for the status-change event from a fresh GetOCStatus
        /// call with null reserved information.
        /// </summary>
        public string GetOCStatusChangeResponse()
        {
            ReservedInformation info = null;
            OverClockSetStatus ocStatus = GetOCStatus(info);
            return Serializer.Serialize(ocStatus);
        }

        public void TriggerOCChangeEvent()
        {
            m_OCStatusChangeEvent.SetEvent();
        }

        public GamingZoneCommonResponse SetAutoButtonStatus(int nstatus)
        {
            // Stores the given int as-is, so any value can be written; GetAutoButtonStatus reads
            // only 1 as On.
            bool setRes = RegistryHelper.GetInstance().SetRegistryData(Microsoft.Win32.Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Data\\AutoEnableSettings\\AutoEnableOC", "AutoEnableOC", (object)nstatus);
            GamingZoneCommonResponse res = new GamingZoneCommonResponse() { Didsuccess = setRes == true ? "Success" : "Failed" };
            return res;
        }

        public CommonAutoStatusInformation GetAutoButtonStatus()
        {
            RegistryHelper regHelper = RegistryHelper.GetInstance();
            // Starts at 0, so Off is the result unless the read sets it. Only exactly 1 gives On;
            // any other value, for example 2, gives Off.
            int nresult = 0;
            regHelper.GetRegistryInt(Microsoft.Win32.Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Data\\AutoEnableSettings\\AutoEnableOC", "AutoEnableOC", ref nresult);
            CommonAutoStatusInformation status = new CommonAutoStatusInformation
            {
                IsStart = nresult == 1 ? "On" : "Off"
            };
            return status;
        }
    }
}
