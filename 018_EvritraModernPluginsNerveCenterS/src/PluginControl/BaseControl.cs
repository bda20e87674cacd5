using Evritra.Modern.Contracts.GameDetect;
using Evritra.Modern.CoreTypes.Contracts;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Commands;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.ImController.ImClient.Models;
using System.Collections.Generic;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Plugins.GamingUtilities;
using ContractConstants = Evritra.Modern.Contracts.GameCommon.ContractConstants;
using Result = Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Commands.Result;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    /// <summary>
    /// Blud features base control class
    /// </summary>
    internal abstract class BaseControl
    {
        /// <summary>
        /// If this feature is support or not
        /// </summary>
        private bool bsupport;

        /// <summary>
        /// If this feature is suport game mode. It means game detecting thread should call this feature control method for this feature
        /// If this feature isn't support game mode, it will not be called if game is detected.
        /// </summary>
        protected bool gameModeSupport;

        /// <summary>
        /// Get feature name
        /// </summary>
        /// <returns></returns>
        public abstract string getName();

        /// <summary>
        /// Set feature status
        /// </summary>
        /// <param name="optype"></param>
        /// <returns></returns>
        public abstract bool setStatus(OP_TYPE optype);

        /// <summary>
        /// Not In Use
        /// </summary>
        /// <returns></returns>
        public abstract OP_TYPE getStatus();

        /// <summary>
        /// Handle windows event, such as PowerOn
        /// </summary>
        /// <param name="evtype"></param>
        /// <returns></returns>
        public abstract bool HandleEvent(EventType evtype);

        public BaseControl(bool bsupport, bool gameModeSupport)
        {
            this.bsupport = bsupport;
            this.gameModeSupport = gameModeSupport;
        }
        /// <summary>
        /// If this feature supports game mode or not
        /// </summary>
        /// <returns></returns>
        public virtual bool getGameModeSupport()
        {
            return gameModeSupport;
        }

        /// <summary>
        /// Not in use
        /// </summary>
        /// <param name="optype"></param>
        /// <returns></returns>
        public virtual bool setStatusWithGamelist(OP_TYPE optype, GetRunningGamelistResponse gamelist)
        {
            return true;
        }
        public bool isSupport()
        {
            return bsupport;
        }

        /// <summary>
        /// Collect current status for this feature
        /// </summary>
        /// <param name="statusList"></param>
        public virtual void GetDataCollectionString(ref List<string> statusList)
        {
            return;
      
        }

        public bool SendToastRequest(string notificationId)
        {
            var request = new MessageQueueRequest
            {
                Id = notificationId,
                AssociatedApp = ContractConstants.Get.AssociatedApp,
                RequestingComponent = ContractConstants.Get.EvritraGamingSystemPlugin
            };

            var requestTask = AsyncCall.callPluginFuncAsync(
                        new ContractRequest(
                            CoreTypes.Contracts.Messaging.v2.ContractConstants.Get.ContractName,
                            CoreTypes.Contracts.Messaging.v2.ContractConstants.Get.CommandNameQueueMessageAction,
                            Serializer.Serialize(request)), 0);
            requestTask.Wait();
            var result = Serializer.Deserialize<MessageRequestResult>(requestTask.Result);
            if (result.Result == Result.Success)
            {
                return true;
            }
            
            return false;
        }
    }
}
