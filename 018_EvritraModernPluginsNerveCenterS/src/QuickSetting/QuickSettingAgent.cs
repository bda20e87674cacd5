/*
 * Holds the process-wide set of quick-setting features and the change events that listeners wait
 * on. The features are fixed at construction and keyed by name, and each status read or write goes
 * to that feature's QuickSettingControl. Listeners register per caller and feature through
 * GetFeatureEventList, which creates EventResponseList entries on demand. A successful SetStatus
 * then signals the matching list of every caller except the one that made the change. All of this
 * state lives on the single instance returned by GetInstance.
 */
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.QuickSetting;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Collections.Generic;


namespace Evritra.Modern.Plugins.NerveCenterSPlugin.QuickSetting
{
    //feature -- caller manager 
    class QuickSettingAgent
    {
        #region member
        /// <summary>
        /// The single instance is created lazily, and g_lockObj guards only its creation.
        /// </summary>
        private static QuickSettingAgent g_quickSettingAgent = null;
        private static object g_lockObj = new object();
        /// <summary>
        /// This map is filled only in the constructor, and lookups on it take no lock.
        /// </summary>
        private Dictionary<string, QuickSettingControl> _quickSettingFeature = null;
        /// <summary>
        /// Maps caller name, then feature name, to the event list that wakes that caller's
        /// listeners. Every access to it goes through eventlock.
        /// </summary>
        private Dictionary<string, Dictionary<string, EventResponseList>> _quickSettingEvent = null;
        private object eventlock = new object();
        #endregion

        private QuickSettingAgent()
        {
            _quickSettingFeature = new Dictionary<string, QuickSettingControl>();
            _quickSettingFeature["AutoClose"] = new AutoCloseStatus();
            _quickSettingFeature["NetworkBoost"] = new NetworkBoostStatus();
            _quickSettingEvent = new Dictionary<String, Dictionary<String, EventResponseList>>();
        }
        /// <summary>
        /// Uses double-checked locking. The outer null test skips the lock once the instance
        /// exists, and the inner test stops two threads that both saw null from each building an
        /// agent.
        /// </summary>
        public static QuickSettingAgent GetInstance()
        {
            if (g_quickSettingAgent == null)
            {
                lock (g_lockObj)
                {
                    if (g_quickSettingAgent == null)
                    {
                        g_quickSettingAgent = new QuickSettingAgent();
                    }
                }
            }

            return g_quickSettingAgent;
        }

        public void NotifyAllCallers(QuickSettingSetStatusRequest request)
        {
            lock (eventlock)
            {
                foreach (String index in _quickSettingEvent.Keys)
                {
                    // The originating caller is skipped, so a listener is woken only by changes
                    // made elsewhere. For example, a change from "Toast" wakes Experience's list
                    // but not Toast's.
                    if (index != request.Caller)
                    {
                        if (_quickSettingEvent[index].ContainsKey(request.FeatureName))
                            _quickSettingEvent[index][request.FeatureName].SetEvent();
                    }
                }

            }
        }

        public EventResponseList GetFeatureEventList(string statusRequest)
        {
            try
            {
                QuickSettingStatusRequest request = Serializer.Deserialize<QuickSettingStatusRequest>(statusRequest);
                lock (eventlock)
                {
                    // Entries are created only for the callers "Experience" and "Toast" and the
                    // features "NetworkBoost" and "AutoClose". Repeated requests reuse the
                    // existing list.
                    if (request.Caller == "Experience" ||
                    request.Caller == "Toast")
                    {
                        if (!(_quickSettingEvent.ContainsKey(request.Caller)))
                        {
                            _quickSettingEvent[request.Caller] = new Dictionary<string, EventResponseList>();
                        }
                        if (request.FeatureName == "NetworkBoost" ||
                        request.FeatureName == "AutoClose")
                        {
                            if (!_quickSettingEvent[request.Caller].ContainsKey(request.FeatureName))
                            {
                                _quickSettingEvent[request.Caller][request.FeatureName] = new EventResponseList(request.FeatureName, Evritra.Modern.Contracts.QuickSetting.ContractConstants.Get.DataTypeQuickSettingStatus, Evritra.Modern.Contracts.QuickSetting.ContractConstants.Get.ContractVersion);

                            }
                        }

                    }
                    // For any other caller or feature the indexer throws KeyNotFoundException,
                    // which the catch logs and turns into a null result.
                    return _quickSettingEvent[request.Caller][request.FeatureName];
                }
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "QuickSettingAgent GetFeatureEventList " + e.Message);
            }
            return null;
        }
        public string GetStatus(string statusRequest)
        {
            try
            {
                QuickSettingStatusRequest request = Serializer.Deserialize<QuickSettingStatusRequest>(statusRequest);
                return Serializer.Serialize(GetStatus(request));
            }
            catch (Exception e)
            {
                // Errors come back as plain text rather than serialized status, so in that case
                // the reply is not a QuickSettingStatus.
                return "request not correct" + e.ToString();
            }
        }

        public QuickSettingStatus GetStatus(QuickSettingStatusRequest request)
        {
            QuickSettingStatus res = new QuickSettingStatus();
            res.FeatureName = request.FeatureName;
            // An unknown feature name yields UNKNOWN rather than an error.
            res.Status = (int)StatusEn.QUICKSETTING_STATUS_UNKNOWN;
            if (_quickSettingFeature.ContainsKey(request.FeatureName))
            {
                res.Status = _quickSettingFeature[request.FeatureName].GetStatus();
            }
            return res;
        }
        public GamingZoneCommonResponse SetStatus(QuickSettingSetStatusRequest request)
        {
            GamingZoneCommonResponse res = new GamingZoneCommonResponse();
            res.Didsuccess = "Failed";
            if (_quickSettingFeature.ContainsKey(request.FeatureName))
            {
                // A request that matches the current status reports Success without writing or
                // notifying anyone. Only a real change that the control accepts triggers
                // NotifyAllCallers. Unknown features and rejected writes stay "Failed".
                if (_quickSettingFeature[request.FeatureName].GetStatus() != request.Status)
                {
                    if (_quickSettingFeature[request.FeatureName].SetStatus(request.Status))
                    {
                        NotifyAllCallers(request);
                        res.Didsuccess = "Success";
                    }
                }
                else
                {
                    res.Didsuccess = "Success";
                }

            }
            return res;
        }
    }
}
