/*
 * Bridges to a game-detection helper assembly that is loaded from a file path at run time and
 * called only through reflection. GetInstance lazily creates the single agent, whose constructor
 * starts Init on a long-running background task. The helper may therefore not be loaded yet when
 * the first calls arrive; until it is, or if loading fails, each public method logs an error and
 * returns an empty response. The agent also caches whether monitoring is on, so a request for the
 * current state skips the helper.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    internal class GameDetectAgent
    {
        private static GameDetectAgent g_gamedetectagent = null;
        private static object g_lockObj = new object();
        /// <summary>
        /// Cached monitoring state; it starts as enabled and changes only when the helper reports
        /// "Success".
        /// </summary>
        private bool? m_gamedetectstatus = true;

        private Assembly m_gamedetecthelprAmy;

        private MethodInfo m_methodCapability;
        private MethodInfo m_methodGetRungamelist;
        private MethodInfo m_methodSetGameDetectState;
        private MethodInfo m_methodRegisterGameEvent;
        private object m_gamedetecthelperobj;

        public static GameDetectAgent GetInstance()
        {
            if (g_gamedetectagent == null)
            {
                lock (g_lockObj)
                {
                    if (g_gamedetectagent == null)
                    {
                        g_gamedetectagent = new GameDetectAgent();
                    }
                }
            }

            return g_gamedetectagent;
        }

        public Contracts.GameCommon.CapabilityResponse GetCapability()
        {
            var response = new Contracts.GameCommon.CapabilityResponse();
            if (m_gamedetecthelperobj == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "gamedetecthelperobj is null");
                return response;
            }
            // An exception thrown inside the helper reaches the caller wrapped in
            // TargetInvocationException.
            response = (Contracts.GameCommon.CapabilityResponse)m_methodCapability.Invoke(m_gamedetecthelperobj, null);
            return response;
        }

        public Contracts.GameDetect.GetRunningGamelistResponse GetRunningGamelist()
        {
            var response = new Contracts.GameDetect.GetRunningGamelistResponse();
            if (m_gamedetecthelperobj == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "gamedetecthelperobj is null");
                return response;
            }
            response = (Contracts.GameDetect.GetRunningGamelistResponse)m_methodGetRungamelist.Invoke(m_gamedetecthelperobj, null);
            return response;
        }

        public Contracts.GameCommon.GamingZoneCommonResponse SetGameDetectState(Contracts.GameDetect.SetGameDetectStateRequest info)
        {
            var response = new Contracts.GameCommon.GamingZoneCommonResponse();
            if (m_gamedetecthelperobj == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "gamedetecthelperobj is null");
                return response;
            }

            // Example: with the cache true, a request for true returns Success without calling the
            // helper. A request for false invokes the helper, and a "Success" reply flips the
            // cache to false, so a later request for false short-circuits.
            if (m_gamedetectstatus == info.benablemonitor)
            {
                return new Contracts.GameCommon.GamingZoneCommonResponse { Didsuccess = "Success" };
            }

            response = (Contracts.GameCommon.GamingZoneCommonResponse)m_methodSetGameDetectState.Invoke(m_gamedetecthelperobj, new object[] { info });
            // A null or failed reply leaves the cache unchanged and is returned as is.
            if (response != null && response.Didsuccess == "Success")
            {
                m_gamedetectstatus = info.benablemonitor;
            }
            return response;
        }

        public void RegisterGameEventCallback(EventWaitHandle ewhandle)
        {
            if (m_gamedetecthelperobj == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "gamedetecthelperobj is null");
                return;
            }
            m_methodRegisterGameEvent.Invoke(m_gamedetecthelperobj, new object[] { ewhandle });
        }

        public bool GetGameDetectStatus()
        {
            return m_gamedetectstatus.Value;
        }

        private void Init()
        {
            try
            {
                // Uses plain concatenation, so the folder value must already end with a path
                // separator.
                string dllpath = PathConstants.Get.GamingPluginFolder + @"GameDetectHelper.dll";
                m_gamedetecthelprAmy = Assembly.LoadFrom(dllpath);

                // If the type name is not found, GetType returns null and CreateInstance throws.
                // The catch below logs that, and the helper object stays null.
                var TypeHelper = m_gamedetecthelprAmy.GetType("Evritra.Modern.Plugins.NerveCenterSPlugin.GameDetectHelper");
                var helperobj = Activator.CreateInstance(TypeHelper);

                m_methodCapability = TypeHelper.GetMethod("GetCapability");
                m_methodGetRungamelist = TypeHelper.GetMethod("GetRunningGamelist");
                m_methodSetGameDetectState = TypeHelper.GetMethod("SetGameDetectState");
                m_methodRegisterGameEvent = TypeHelper.GetMethod("RegisterGameEventCallback");
                // Published only after all MethodInfo fields are set, because the public methods
                // treat a non-null helper object as the sign that they may invoke them.
                Volatile.Write(ref m_gamedetecthelperobj, helperobj);

                // Must follow the write above, since RegisterGameEventCallback returns early while
                // the helper object is null.
                RegisterGameEventCallback(EventControlResponder.Instance.m_gamedetecthandle);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Load GameDetectHelper.dll failed! err={0}", ex.Message);
            }
        }

        private GameDetectAgent()
        {
            // Runs Init off the calling thread, so GetInstance returns without waiting for the
            // assembly load.
            Task.Factory.StartNew(() =>
            {
                Init();
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }
    }
}
