using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.LedSet;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Win32;
using System;
using System.Reflection;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    class LedSettingsAgent
    {        
        private Assembly m_ledsettingsAmy;

        private MethodInfo m_methodCapability;
        private MethodInfo m_methodCapabilityByWMI;
        private MethodInfo m_methodSetandSaveLedStatus;
        private MethodInfo m_methodSetLedProfileID;
        private MethodInfo m_methodReadLedProfileByID;
        private MethodInfo m_methodSetLedDefaultProfileByID;
        private MethodInfo m_methodSetLedBrightnessStatus;

        private MethodInfo m_methodSetLedFrequency;

        private object m_ledsettingsobj;

        private LedSettingsAgent()        
        {
            try
            {
                string dllname = PathConstants.Get.GamingPluginFolder + "LedSetModule.dll";
                m_ledsettingsAmy = Assembly.LoadFrom(dllname);

                Type ledsettingsMap = m_ledsettingsAmy.GetType("Evritra.Modern.Plugins.NerveCenterSPlugin.LedSetPlugin");
                m_ledsettingsobj = Activator.CreateInstance(ledsettingsMap);

                m_methodCapability = ledsettingsMap.GetMethod("GetCapability");
                m_methodSetandSaveLedStatus = ledsettingsMap.GetMethod("SetandSaveLedStatus");
                m_methodSetLedProfileID = ledsettingsMap.GetMethod("SetLedProfileID");
                m_methodReadLedProfileByID = ledsettingsMap.GetMethod("ReadLedProfileByID");
                m_methodSetLedDefaultProfileByID = ledsettingsMap.GetMethod("SetLedDefaultProfileByID");
                m_methodSetLedBrightnessStatus = ledsettingsMap.GetMethod("SetLedBrightnessStatus");
                m_methodSetLedFrequency = ledsettingsMap.GetMethod("SetLedFrequency");
                m_methodCapabilityByWMI = ledsettingsMap.GetMethod("GetCapabilityByWMI");
            }
            catch(Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Load LedSetModule.dll failed! err={0}",ex.Message);
            }
        }

        private static LedSettingsAgent g_instance = null;

        public static LedSettingsAgent GetInstance()
        {
            if (g_instance == null)
            {
                lock (g_lockObj)
                {
                    if (g_instance == null)
                    {
                        g_instance = new LedSettingsAgent();
                    }
                }
            }

            return g_instance;
        }
        private static object g_lockObj = new object();

        
        public LedCapabiltyResponse GetCapability()
        {
            LedCapabiltyResponse resp = new LedCapabiltyResponse();

            if (m_methodCapability == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "ledsettingsobj is null");
                return resp;
            }

            resp = (LedCapabiltyResponse)m_methodCapability.Invoke(m_ledsettingsobj, null);

            return resp;
        }

        public LedAllInformation GetCapabilityByWMI()
        {
            LedAllInformation resp = new LedAllInformation();

            if (m_methodCapabilityByWMI == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "m_methodCapabilityByWMI is null");
                return resp;
            }
            resp = (LedAllInformation)m_methodCapabilityByWMI.Invoke(m_ledsettingsobj, null);
            return resp;
        }
        public GamingZoneCommonResponse SetandSaveLedStatus(LedInformationRequestCS info)
        {
            GamingZoneCommonResponse resp = new GamingZoneCommonResponse();

            if (m_methodSetandSaveLedStatus == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "ledsettingsobj is null");
                return resp;
            }

            resp = (GamingZoneCommonResponse)m_methodSetandSaveLedStatus.Invoke(m_ledsettingsobj,new object[] {info });

            return resp;
        }

        public LedInformationResponseCS SetLedProfileID(LedSetProfileIDRequestCS info)
        {
            LedInformationResponseCS resp = new LedInformationResponseCS();

            if (m_methodSetLedProfileID == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "ledsettingsobj is null");
                return resp;
            }

            resp = (LedInformationResponseCS)m_methodSetLedProfileID.Invoke(m_ledsettingsobj, new object[] { info });

            return resp;
        }

        public LedInformationResponseCS ReadLedProfileByID(LedReadProfileRequestCS info)
        {
            LedInformationResponseCS resp = new LedInformationResponseCS();

            if (m_methodReadLedProfileByID == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "ledsettingsobj is null");
                return resp;
            }

            resp = (LedInformationResponseCS)m_methodReadLedProfileByID.Invoke(m_ledsettingsobj, new object[] { info });

            return resp;
        }

        public LedInformationResponseCS SetLedDefaultProfileByID(LedReadProfileRequestCS info)
        {
            LedInformationResponseCS resp = new LedInformationResponseCS();

            if (m_methodSetLedDefaultProfileByID == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "ledsettingsobj is null");
                return resp;
            }

            resp = (LedInformationResponseCS)m_methodSetLedDefaultProfileByID.Invoke(m_ledsettingsobj, new object[] { info });

            return resp;
        }

        public GamingZoneCommonResponse SetLedBrightnessStatus(LedBrightnessRequestCS info)
        {
            GamingZoneCommonResponse resp = new GamingZoneCommonResponse();

            if (m_methodSetLedBrightnessStatus == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "ledsettingsobj is null");
                return resp;
            }

            resp = (GamingZoneCommonResponse)m_methodSetLedBrightnessStatus.Invoke(m_ledsettingsobj, new object[] { info });

            return resp;
        }

        public bool SetLedFrequency()
        {
            if (m_methodSetLedFrequency == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "ledsettingsobj is null");
                return false;
            }

            m_methodSetLedFrequency.Invoke(m_ledsettingsobj, null);

            return true;
        }

        public string GetProfileChangeResponse()
        {
            int profileid = 0;

            if (!RegistryHelper.GetInstance().GetRegistryInt(Registry.LocalMachine, LedRegString.RegLedProfileChangePath, LedRegString.RegLedProfileChangeValue, ref profileid))
                return null;

            return Serializer.Serialize(new LedGetProfileIDResponseCS() { Didsuccess = "success", profileid = profileid });
        }

        public readonly EventResponseList m_LedProfileChangeEvent = new EventResponseList(
            "LedProfileChangeEvent",
            Contracts.LedSet.ContractConstants.Get.DataTypeLedGetProfileIDResponse,
            Contracts.LedSet.ContractConstants.Get.ContractVersion
            );

        public void TriggerLEDProfileChangeEvent()
        {
            m_LedProfileChangeEvent.SetEvent();
        }
    }

}
