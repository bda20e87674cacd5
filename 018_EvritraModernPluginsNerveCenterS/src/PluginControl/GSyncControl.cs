/*
 * Hybrid-mode feature control. Support is decided once, at construction, by testing the capability
 * flags returned by GSyncAgent, and the result is mirrored into a registry applicability tag on a
 * background task. Its only other work is reporting the current status for data collection:
 * setStatus and HandleEvent succeed without acting, and getStatus always reports Open.
 */
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    internal class GSyncControl : BaseControl
    {
        public GSyncControl(bool gameModeSupport) : base(getSupport(), gameModeSupport)
        {
            Logger.Log(Logger.LogSeverity.Info, "{0} bsupport={1} gameModeSupport={2}", 
                getName(), isSupport(), getGameModeSupport());
        }

        /// <summary>
        /// Uses a bitwise test, so support holds whenever the GSyncfeature flag is set, whatever
        /// other flags come with it. An exception from the agent is logged and gives false, and the
        /// registry is not touched in that case.
        /// </summary>
        public static bool getSupport()
        {
            try
            {
                var request = GSyncAgent.GetInstance().IsSupportGSync();
                bool isSupport = ((request.Capabilities & Contracts.GameCommon.CapabilityType.GSyncfeature) == Contracts.GameCommon.CapabilityType.GSyncfeature) ? true : false;

                // Fire-and-forget: getSupport returns before the tag is written as "true" or
                // deleted.
                System.Threading.Tasks.Task.Run(
                    () =>
                    {
                        if(isSupport)
                        {
                            string sSupport = isSupport.ToString().ToLower();
                            RegistryHelper.GetInstance().SetRegistryData(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags", "System.Profile.Gaming.HybridMode", sSupport);
                        }
                        else
                        {
                            RegistryHelper.GetInstance().DeleteRegValue(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags", "System.Profile.Gaming.HybridMode", true);
                        }
                    }
                );
                return isSupport;
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, e.Message);
            }
            return false;
        }

        public override string getName()
        {
            return "GSyncControl";
        }

        public override OP_TYPE getStatus()
        {
            return OP_TYPE.Open;
        }

        public override bool HandleEvent(EventType evtype)
        {
            return true;
        }

        /// <summary>
        /// unused
        /// </summary>
        /// <param name="optype"></param>
        /// <returns></returns>
        public override bool setStatus(OP_TYPE optype)
        {
            return true;
        }
        /// <summary>
        /// Queries the agent for live status at collection time, and only when the feature is
        /// supported. The Status value is inserted as text into a name/value fragment.
        /// </summary>
        public override void GetDataCollectionString(ref List<string> statusList)
        {
            if (isSupport())
            {
                var temp = GSyncAgent.GetInstance().GetGSyncStatus();
                string sHybridMode = string.Format("\"name\":\"HybridMode\", \"value\":\"{0}\"", temp.GSyncStatusSetting.Status);
                statusList.Add(sHybridMode);
            }
            return;
        }
    }
}
