/*
 * Drives the auto-close optimization feature. When the game list changes and the user's
 * OptimizerStatus setting is "on", it sends the running games' process ids to the Optimization
 * plugin contract as a release request. Each contract call goes through
 * AsyncCall.callPluginFuncAsync and is blocked on with Wait, so the caller is held until the
 * plugin answers. An XML file under the folder from GetLocalAppFolder must exist for both the
 * release and the capability query. The capability query is re-sent at construction, logon and
 * resume.
 */
using System.ServiceProcess;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.GameDetect;
using Evritra.Modern.Contracts.Optimization;
using Evritra.Modern.Contracts.QuickSetting;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Plugins.NerveCenterSPlugin.QuickSetting;
using Evritra.Modern.Plugins.GamingToast;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Win32;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    class OptimizationControl : BaseControl
    {
        /// <summary>
        /// Assigned in the constructor; until then it is null.
        /// </summary>
        private RegistryHelper reghelper = null;

        public OptimizationControl(bool gameModeSupport)
            : base(getSupport(), gameModeSupport)
        {
            // Must come before GetCapability, which checks the XML file through reghelper and
            // would fail on a null field.
            reghelper = RegistryHelper.GetInstance(); 
            GetCapability();
            Logger.Log(Logger.LogSeverity.Information, "{0} bsupport={1} gameModeSupport={2}", getName(), isSupport(), getGameModeSupport());
        }
        public static string GetOptimizationOpenStatus()
        {
            return RegistryHelper.GetInstance().GetRegistryString(Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Setting", "OptimizerStatus", true);
        }
        public override string getName()
        {
            return "Optimization";
        }
        public override OP_TYPE getStatus()
        {
            return OP_TYPE.None;
        }
        public override bool setStatus(OP_TYPE optype)
        {
            return true;
        }
        /// <summary>
        /// Static so it can be evaluated for the base constructor. It always returns true and sets
        /// the AutoClose applicability tag on a background task it does not wait for.
        /// </summary>
        public static bool getSupport()
        {
            Task.Run(() =>
            {
                RegistryHelper.GetInstance().SetRegistryData(Registry.LocalMachine, "SOFTWARE\\WOW6432Node\\Evritra\\ImController\\Applicability\\Tags", "System.Profile.Gaming.AutoClose", "true");
            });
            return true;
        }

        /// <summary>
        /// Appends a fixed relative path to the app folder and checks that the file exists. A
        /// missing file is logged and yields false, which stops both the release and the capability
        /// calls.
        /// </summary>
        public bool IsOptimizationXMLExist()
        {
            string action = reghelper.GetLocalAppFolder();
            action += "\\Evritra\\ImController\\PluginData\\EvritraGamingUserPlugin\\EvritraAutoMemoryClearPlugin.xml";
            if (File.Exists(action))
            {
                return true;
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Information, "OptimizationControl xmlfile doesn't exist {0}",action);
                return false;
            }
        }

        

        public override bool setStatusWithGamelist(OP_TYPE optype, GetRunningGamelistResponse gamelist)
        {
            // Only an open acts; a close returns false without contacting the plugin.
            if (OP_TYPE.Close == optype)
            {
                return false;
            }
            if (reghelper.GetRegistryString(Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Setting", "OptimizerStatus", true) != "on")
            {
                return false;
            }
            if (!IsOptimizationXMLExist())
            {
                return false;
            }


            // One key/value item per running game, each keyed GameProcessId. Games with process
            // ids 1200 and 3400 give two items with values "1200" and "3400". An empty game list
            // sends an empty array.
            List<GamingCommonListItem> gameids = new List<GamingCommonListItem> { };
            int numberofitems = gamelist.gameitem.Count();
            for (int i = 0; i < numberofitems; ++i)
            {
                GamingCommonListItem gameitem = new GamingCommonListItem();
                gameitem.Key = "GameProcessId";
                gameitem.Value = gamelist.gameitem[i].processid.ToString();
                gameids.Add(gameitem);
            }
            GameProcessIds processIds = new GameProcessIds()
            {
                GamingCommonListItem = gameids.ToArray(),
            };

            Task<string> task = AsyncCall.callPluginFuncAsync(new ContractRequest
            {
                Name = Evritra.Modern.Contracts.Optimization.ContractConstants.Get.ContractName,
                Command = new ContractCommandRequest
                {
                    Name = Evritra.Modern.Contracts.Optimization.ContractConstants.Get.CommandNameRelease,
                    Parameter = Modern.Utilities.Services.Serializer.Serialize(processIds),
                    RequestType = string.Empty
                }
            }, 1u);
           
            // Blocks the calling thread until the plugin replies. Exceptions from the call or from
            // deserializing the reply are not caught here.
            task.Wait();
            GamingZoneCommonResponse gamingZoneCommonResponse = Serializer.Deserialize<GamingZoneCommonResponse>(task.Result);
            Logger.Log(Logger.LogSeverity.Information, "OptimizationControl release result is {0}", gamingZoneCommonResponse.Didsuccess);
            // Only a "Success" reply triggers the background metrics event. Once the request has
            // been sent, the method returns true for any reply.
            if (gamingZoneCommonResponse.Didsuccess == "Success")
            {
                Task.Factory.StartNew(
                () => { MetricCollection.GetInstance().OptimizationDataEvent(); },
                System.Threading.CancellationToken.None,
                TaskCreationOptions.LongRunning,
                TaskScheduler.Default);
            }
            return true;
        }

        /// <summary>
        /// Sends the capability command with an empty parameter, waits, and discards the reply.
        /// Nothing is sent when the XML file is missing.
        /// </summary>
        private void GetCapability()
        {
            if (!IsOptimizationXMLExist())
            {
                return;
            }
            Task<string> task = AsyncCall.callPluginFuncAsync(new ContractRequest
            {
                Name = Evritra.Modern.Contracts.Optimization.ContractConstants.Get.ContractName,
                Command = new ContractCommandRequest
                {
                    Name = Evritra.Modern.Contracts.Optimization.ContractConstants.Get.CommandNameGetCapability,
                    Parameter = string.Empty,
                    RequestType = string.Empty
                }
            }, 1u);
            task.Wait();
        }

        public override bool HandleEvent(EventType evtype)
        {
            try {
                if (isSupport() != true) 
                    return true;
                // Logon and resume both re-send the capability query. Uninstall asks the plugin to
                // delete its auto list file and waits for it. Failures are logged, and every event
                // returns true.
                switch (evtype)
                {
                    case EventType.UserLogon:
                        GetCapability();
                        break;
                    case EventType.SystemResume:
                        GetCapability();
                        break;
                    case EventType.VangtageUninstall:
                        AsyncCall.callPluginFuncAsync(new ContractRequest
                        {
                            Name = Evritra.Modern.Contracts.Optimization.ContractConstants.Get.ContractName,
                            Command = new ContractCommandRequest
                            {
                                Name = Evritra.Modern.Contracts.Optimization.ContractConstants.Get.CommandNameDeleteAutoListFile,
                                RequestType = string.Empty
                            }
                        }, 1u).Wait();
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Warning, e.Message);
            }
            return true;
        }

        /// <summary>
        /// Same fragment format as the network control, named AutoClose and carrying the raw
        /// OptimizerStatus value.
        /// </summary>
        public override void GetDataCollectionString(ref List<string> statusList)
        {
            if (isSupport())
            {
                string value = string.Format("\"name\":\"AutoClose\", \"value\":\"{0}\"", GetOptimizationOpenStatus());
                statusList.Add(value);
            }
        }

        /// <summary>
        /// The off-alarm toast is considered only while the AutoClose quick setting status is not
        /// 1. Errors yield false.
        /// </summary>
        public bool DispalyOffAlarmToast()
        {
            try
            {
                QuickSettingStatus optimazationStatusResponse = QuickSettingAgent.GetInstance().GetStatus(new QuickSettingStatusRequest { FeatureName = "AutoClose" });
                if (optimazationStatusResponse.Status == 1)
                {
                    // Feature on, don't show  
                    return false;
                }
                return ToastCondition.GameNotifyToast("SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Toast\\AutoClose", "OffAlarm", SendToastRequest, Evritra.Modern.Contracts.GameCommon.ContractConstants.Get.NotificationIDAutoCloseOffAlarm);
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Warning, e.Message);
            }
            return false;
        }
        /// <summary>
        /// The tips toast is considered only when that status is exactly 1.
        /// </summary>
        public bool DisplayTips()
        {
            try
            {
                QuickSettingStatus optimazationStatusResponse = QuickSettingAgent.GetInstance().GetStatus(new QuickSettingStatusRequest { FeatureName = "AutoClose" });
                if (optimazationStatusResponse.Status != 1)
                {
                    return false;
                }
                return ToastCondition.GameNotifyToast("SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Toast\\AutoClose", "FeatureTips", SendToastRequest, Evritra.Modern.Contracts.GameCommon.ContractConstants.Get.NotificationIDAutoCloseTips);
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Warning, e.Message);
            }
            return false;
        }

    }
}
