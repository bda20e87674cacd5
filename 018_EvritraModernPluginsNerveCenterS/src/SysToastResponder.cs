/*
 * Handles toast notification actions sent through the broker. HandleReceiveMessageAsync parses the
 * NotificationAction, runs it through a handler chain whose TurnOn step calls SetStatus, and wraps
 * the resulting MessageRequestResult in a completed response. For the network boost and auto close
 * off-alarm notifications, SetStatus switches the feature on through the shared QuickSettingAgent
 * as caller "Toast". It then stops further off-alarm toasts for that feature and raises a
 * game-enter event while a game is running.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Commands;
using Evritra.Modern.Plugins.GamingToast;
using Microsoft.Win32;
using Evritra.Modern.Contracts.QuickSetting;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    class SysToastResponder
    {
        private Evritra.Modern.Plugins.NerveCenterSPlugin.QuickSetting.QuickSettingAgent _quickSettingAgent;
        public SysToastResponder()
        {
            _quickSettingAgent = Evritra.Modern.Plugins.NerveCenterSPlugin.QuickSetting.QuickSettingAgent.GetInstance();
        }
        /// <summary>
        /// Nothing here catches exceptions, so a parse or handler failure propagates to the
        /// broker's caller.
        /// </summary>
        public async Task<BrokerResponseTask> ReceiveMessageAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, System.Threading.CancellationToken cancellationToken)
        {
            return await HandleReceiveMessageAsync(request);

        }

        private async Task<BrokerResponseTask> HandleReceiveMessageAsync(ContractRequest request)
        {
            Logger.Log(Logger.LogSeverity.Info, "Receive-MessageAction");
            NotificationAction na = Serializer.Deserialize<NotificationAction>(request.Command.Parameter);

            MessageRequestResult ra = await OnReceiveMessageActionAsync(na);

            ContractResponse toastResponse = new ContractResponse()
            {
                ContractVersion = Evritra.Modern.Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData()
                {
                    Data = Serializer.Serialize(ra),
                    DataType = Evritra.Modern.CoreTypes.Contracts.Messaging.v2.ContractConstants.Get.DataTypeMessageRequestResult
                }

            };

            BrokerResponseTask brt = new BrokerResponseTask()
            {
                // The task is complete in receiving message.
                IsComplete = true,
                // "0" means that the task can be destroyed immediately,
                // "Int.MaxValue" means that this response task can be kept alive until closed.
                PercentageComplete = 100,
                ContractResponse = toastResponse,
                KeepAliveMinutes = int.MaxValue
            };

            return brt;
        }
        /// <summary>
        /// Reads the game event value under HKLM and returns true only when it is an integer of 1
        /// or more.
        /// </summary>
        private bool IsGamingRunning()
        {
            try
            {
                using (RegistryKey rsKey = Registry.LocalMachine.OpenSubKey(Evritra.Modern.Contracts.GameDetect.GameDetectRegString.RegGameEventPath))
                if (rsKey != null)
                {
                    Object objRet = rsKey.GetValue(Evritra.Modern.Contracts.GameDetect.GameDetectRegString.RegGameEventValue);
                    Logger.Log(Logger.LogSeverity.Info, "GroupResponder IsGamingRunning Vaule: " + objRet);
                    // A missing value makes this cast throw NullReferenceException, and a
                    // non-integer value throws InvalidCastException. The catch reports both as not
                    // running, while a missing key falls straight through to false.
                    if ((int)objRet >= 1)
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// The notification ID is matched case-insensitively against the two off-alarm IDs, and any
        /// other ID does nothing.
        /// </summary>
        private bool SetStatus(NotificationAction info)
        {
            if (string.Equals(info.NotificationID, Evritra.Modern.Contracts.GameCommon.ContractConstants.Get.NotificationIDNetworkBoostOffAlarm,System.StringComparison.InvariantCultureIgnoreCase))
            {
                QuickSettingSetStatusRequest m_StatusRequest = new QuickSettingSetStatusRequest();
                // With caller "Toast", the agent wakes Experience's listeners for this feature but
                // not the toast's own.
                m_StatusRequest.Caller = "Toast";
                m_StatusRequest.FeatureName = "NetworkBoost";
                m_StatusRequest.Status = (int)(Evritra.Modern.Contracts.QuickSetting.StatusEn.QUICKSETTING_STATUS_ON);
                if (_quickSettingAgent.SetStatus(m_StatusRequest).Didsuccess == "Success")
                {
                    // This runs only when the agent reports Success, which includes the case where
                    // the feature was already on.
                    ToastCondition.NoShowingOffAlarmToast(@"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Toast\NetworkBst");
                    // ToastGameEnter is raised only while IsGamingRunning reports a game.
                    if (IsGamingRunning())
                    {
                        ControlManager.getInstance().HandleEvent(PluginControl.EventType.ToastGameEnter);
                    }
                }
            }
            else if (string.Equals(info.NotificationID, Evritra.Modern.Contracts.GameCommon.ContractConstants.Get.NotificationIDAutoCloseOffAlarm,System.StringComparison.InvariantCultureIgnoreCase))
            {
                QuickSettingSetStatusRequest m_StatusRequest = new QuickSettingSetStatusRequest();
                m_StatusRequest.Caller = "Toast";
                m_StatusRequest.FeatureName = "AutoClose";
                m_StatusRequest.Status = (int)(Evritra.Modern.Contracts.QuickSetting.StatusEn.QUICKSETTING_STATUS_ON);
                if (_quickSettingAgent.SetStatus(m_StatusRequest).Didsuccess == "Success")
                {
                    ToastCondition.NoShowingOffAlarmToast(@"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Toast\AutoClose");
                    if (IsGamingRunning())
                    {
                        ControlManager.getInstance().HandleEvent(PluginControl.EventType.ToastGameEnter);
                    }
                }
            }
            // Returns true whatever the outcome, including when no alarm ID matched or the agent
            // reported "Failed".
            return true;
        }
        public Task<MessageRequestResult> OnReceiveMessageActionAsync(NotificationAction action)
        {
            DateTime timeNow = DateTime.Now;

            // The result defaults to failure, and only a non-empty chain result changes it to
            // success.
            MessageRequestResult result = new MessageRequestResult()
            {
                Result = Result.Fail,
                Description = "Not expected message!"
            };

            Logger.Log(Logger.LogSeverity.Info, "Received message id = [{0}] plugin = [{1}] arg = [{2}]",
                action.NotificationID, action.PluginName, action.NotificationArguments);


            // A new handler chain is built for each message, with TurnOn (wrapping SetStatus),
            // Ignore and Close linked behind NotificationID through chained Next calls.
            NotificationID throwInNotificationID = new NotificationID();
            throwInNotificationID.Next(new TurnOn(SetStatus)).Next(new Ignore()).Next(new Close());

            // Any non-empty string from ProcessRequest counts as handled, while an empty one
            // leaves the Fail result in place.
            if (throwInNotificationID.ProcessRequest(action) != string.Empty)
            {
                result.Result = Result.Success;
                result.Description = "successfully record toast clicked metrics!";
            }
            return Task<MessageRequestResult>.FromResult(result);
        }
    }
}
