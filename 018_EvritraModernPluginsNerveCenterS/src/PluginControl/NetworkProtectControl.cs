/*
 * Wraps the network boost feature as a plugin control. It detects support from a bit in the
 * network settings agent's capability value, and mirrors that support into an applicability tag in
 * the registry. When the running game list changes, it starts or stops boosting for the games'
 * executable paths. The user's choice is the NetworkBoostStatus string under the current user's
 * GamingPlugin settings key. The quick setting agent's status decides which of two toasts may be
 * offered.
 */
namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    using Evritra.Modern.Contracts.GameCommon;
    using Evritra.Modern.Contracts.GameDetect;
    using Evritra.Modern.Contracts.QuickSetting;
    using Evritra.Modern.Plugins.NerveCenterSPlugin.QuickSetting;
    using Evritra.Modern.Plugins.GamingToast;
    using Evritra.Modern.Plugins.GamingUtilities;
    using Evritra.Modern.Utilities.Services.Logging;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    class NetworkProtectControl : BaseControl
    {
        public NetworkProtectControl(bool gameModeSupport)
            : base(getSupport(), gameModeSupport)
        {
            Logger.Log(Logger.LogSeverity.Information, "{0} bsupport={1} gameModeSupport={2}", getName(), isSupport(), getGameModeSupport());
        }
        public static string GetNetWorkOpenStatus()
        {
            return RegistryHelper.GetInstance().GetRegistryString(Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Setting", "NetworkBoostStatus", true);
        }
        /// <summary>
        /// Static because it is evaluated as an argument to the base constructor, before the
        /// instance exists. Support means bit 0x10000 is set in the agent's capability value. The
        /// tag is written or deleted on a background task that the return does not wait for. If the
        /// capability call throws, the result is false and no tag is touched.
        /// </summary>
        public static bool getSupport()
        {
            try
            {
                CapabilityResponse cap = NetworkSettingsAgent.GetInstance().GetCapability();
                Boolean isSupport = ((int)cap.Capabilities & 0x10000) == 0x10000;
                Task.Run(() =>
                {
                    if (isSupport)
                        RegistryHelper.GetInstance().SetRegistryData(Registry.LocalMachine, "SOFTWARE\\WOW6432Node\\Evritra\\ImController\\Applicability\\Tags", "System.Profile.Gaming.NetworkBoost", "true");
                    else
                        RegistryHelper.GetInstance().DeleteRegValue(Registry.LocalMachine, "SOFTWARE\\WOW6432Node\\Evritra\\ImController\\Applicability\\Tags", "System.Profile.Gaming.NetworkBoost", true);
                });
                return isSupport;
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Warning, e.Message);
            }
            return false;
        }
        public override string getName()
        {
            return "NetworkProtectControl";
        }
        /// <summary>
        /// Reports Open without consulting the agent or the registry. setStatus below returns true
        /// without acting, and the actual start and stop work is in setStatusWithGamelist.
        /// </summary>
        public override OP_TYPE getStatus()
        {
            return OP_TYPE.Open;
        }
        /// <summary>
        /// Only the uninstall event does anything, removing the agent's app. Every event returns
        /// true, including a failed uninstall.
        /// </summary>
        public override bool HandleEvent(EventType evtype)
        {
            try
            {
                if (evtype == EventType.VangtageUninstall)
                {
                    NetworkSettingsAgent.GetInstance().UninstallUWP();
                }
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Warning, e.Message);
            }
            return true;
        }
        public override bool setStatus(OP_TYPE optype)
        {
            return true;
        }
        public override bool setStatusWithGamelist(OP_TYPE optype, GetRunningGamelistResponse gamelist)
        {
            Logger.Log(Logger.LogSeverity.Information, "netboost setStatusWithGamelist optype {0}", optype);
            RegistryHelper reghelper = RegistryHelper.GetInstance();

            // Opening needs the stored NetworkBoostStatus to be exactly "on". A close skips this
            // check, so stopping goes ahead whatever the setting.
            if (optype == OP_TYPE.Open && reghelper.GetRegistryString(Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Setting", "NetworkBoostStatus", true) != "on")
            {
                return false;
            }


            // No exception is caught in this method, so a null game list or a failing agent call
            // propagates to the caller.
            int numberofitems = gamelist.gameitem.Count();
            NetworkSettingsAgent.GamePathList[] gamepathlist = new NetworkSettingsAgent.GamePathList[numberofitems];
            for (int i = 0; i < numberofitems; ++i)
            {

                // Paths under 260 characters are kept whole; longer ones keep their first 259, so
                // a 300-character path becomes 259 characters.
                gamepathlist[i].strProc = gamelist.gameitem[i].AppPath.Substring(0,
                    gamelist.gameitem[i].AppPath.Length < 260 ? gamelist.gameitem[i].AppPath.Length : 259);

            }

            GamingZoneCommonResponse gamingZoneCommonResponse = optype == OP_TYPE.Open ? NetworkSettingsAgent.GetInstance().StartNetBoost(ref gamepathlist)
                                                                                        : NetworkSettingsAgent.GetInstance().StopNetBst(ref gamepathlist);
            // Metrics go out on a long-running background task only after a successful open. The
            // method returns true exactly when the agent replied "Success".
            if (optype == OP_TYPE.Open && gamingZoneCommonResponse.Didsuccess == "Success") { 
            Task.Factory.StartNew(
                () => { MetricCollection.GetInstance().NetworkBoostDataEvent(); },
                System.Threading.CancellationToken.None,
                TaskCreationOptions.LongRunning,
                TaskScheduler.Default);
            }


            return gamingZoneCommonResponse.Didsuccess == "Success";


        }

        /// <summary>
        /// Adds a fragment such as "name":"NetworkBoost", "value":"on", using the stored setting as
        /// it is. Nothing is added when the feature is unsupported.
        /// </summary>
        public override void GetDataCollectionString(ref List<string> statusList)
        {
            if (isSupport())
            {
                string value = string.Format("\"name\":\"NetworkBoost\", \"value\":\"{0}\"", GetNetWorkOpenStatus());
                statusList.Add(value);
            }
        }

        /// <summary>
        /// The off-alarm toast is considered only while the quick setting status is not 1.
        /// GameNotifyToast then decides, using the NetworkBst toast key. Errors yield false.
        /// </summary>
        public bool DispalyOffAlarmToast()
        {
            try
            {
                QuickSettingStatus networkBoosstStatusResponse = QuickSettingAgent.GetInstance().GetStatus(new QuickSettingStatusRequest { FeatureName = "NetworkBoost" });
                if (networkBoosstStatusResponse.Status == 1)
                {
                    // Feature on, don't show  
                    return false;
                }
                return ToastCondition.GameNotifyToast("SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Toast\\NetworkBst", "OffAlarm", SendToastRequest, Contracts.GameCommon.ContractConstants.Get.NotificationIDNetworkBoostOffAlarm);
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Warning, e.Message);
            }
            return false;
        }
        /// <summary>
        /// The opposite gate: the tips toast is considered only when the status is exactly 1.
        /// </summary>
        public bool DisplayTips()
        {
            try
            { 
               QuickSettingStatus networkBoosstStatusResponse = QuickSettingAgent.GetInstance().GetStatus(new QuickSettingStatusRequest { FeatureName = "NetworkBoost" });
                if (networkBoosstStatusResponse.Status != 1)
                {
                    return false;
                }
                return ToastCondition.GameNotifyToast("SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Toast\\NetworkBst", "FeatureTips", SendToastRequest, Contracts.GameCommon.ContractConstants.Get.NotificationIDNetworkBoostTips);
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Warning, e.Message);
            }
            return false;
        }

    }
}
