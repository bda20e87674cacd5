/*
 * Game-record feature control. Support comes from a WMI hardware query for a game-record button,
 * and setStatus sends the recorder plugin a contract request to toggle recording. Because the
 * command is a toggle, the optype argument is ignored and each call flips the recording state.
 * getStatus always reports Close.
 */
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using Evritra.Modern.Contracts.GameRecorder;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Plugins.GamingUtilities;
using ContractConstants = Evritra.Modern.Contracts.GameRecorder.ContractConstants;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    internal class GameRecorderControl : BaseControl
    {
        public GameRecorderControl(bool gameModeSupport) : base(getSupport(), gameModeSupport)
        {
            Logger.Log(Logger.LogSeverity.Info, "{0} bsupport={1} gameModeSupport={2}", 
                getName(), isSupport(), getGameModeSupport());
        }

        /// <summary>
        /// Any exception from the WMI query is logged and treated as unsupported.
        /// </summary>
        public static bool getSupport()
        {
            try
            {
                var hardwareInfo = new HardwareInfoFromWMI();
                if (hardwareInfo.IsSupportGameRecordButton())
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, e.Message);
            }
            
            return false;
        }
        public override string getName()
        {
            return "GameRecorderControl";
        }

        public override OP_TYPE getStatus()
        {
            return OP_TYPE.Close;
        }

        public override bool HandleEvent(EventType evtype)
        {
            return true;
        }

        /// <summary>
        /// Blocks until the recorder plugin replies. Any non-null reply counts as success, and an
        /// exception is logged and gives false.
        /// </summary>
        public override bool setStatus(OP_TYPE optype)
        {
            try
            {
                //Send GameRecorderPlugin a message to toggle recording
                var requestTask = AsyncCall.callPluginFuncAsync(
                        new ContractRequest
                        {
                            Name = ContractConstants.Get.ContractName,
                            Command = new ContractCommandRequest
                            {
                                Name = ContractConstants.Get.CommandNameRecordToggle,
                                Parameter = string.Empty,
                                RequestType = string.Empty
                            }
                        }, 1);
                requestTask.Wait();
                if (requestTask != null && requestTask.Result != null)
                {
                    return true;
                }
            }
            catch(Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, e.Message);
            }
            return false;
        }
    }
}
