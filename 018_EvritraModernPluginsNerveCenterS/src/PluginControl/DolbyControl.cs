/*
 * Decides once, at construction, whether the game-mode capability is present by sending a contract
 * request to another plugin, and turns that mode on or off with a second request. Both requests go
 * through AsyncCall.callPluginFuncAsync and block on Wait, so building the object and calling
 * setStatus both wait for the other plugin to answer. getStatus and HandleEvent return fixed
 * values, so support detection and setStatus are the only members that reach outside this class.
 */
using Evritra.Modern.Contracts.DolbySet;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.CoreTypes.Contracts;
using System;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Contracts.GameCommon;
using ContractConstants = Evritra.Modern.Contracts.DolbySet.ContractConstants;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    internal class DolbyControl : BaseControl
    {
        /// <summary>
        /// Returns true only when the capability reply parses and its Capabilities equals
        /// DolbyGameMode. A null reply, any other value, or an exception (which is logged) all give
        /// false.
        /// </summary>
        public static bool getSupport()
        {
            try
            {
                var requestTask = AsyncCall.callPluginFuncAsync(
                        new ContractRequest
                        {
                            Name = ContractConstants.Get.ContractName,
                            Command = new ContractCommandRequest
                            {
                                Name = ContractConstants.Get.CommandNameGetCapability,
                                Parameter = string.Empty,
                                RequestType = string.Empty
                            }
                        }, 1);
                requestTask.Wait();
                if (requestTask.Result != null)
                {
                    var power = Evritra.Modern.Utilities.Services.Serializer.Deserialize<CapabilityResponse>(requestTask.Result);
                    // This is an equality comparison, so only the exact value DolbyGameMode counts
                    // as support.
                    var bSupportDolby = (power.Capabilities == Contracts.GameCommon.Capability.DolbyGameMode) ? true : false;
                    Logger.Log(Logger.LogSeverity.Info, "DolbyControl support: " + bSupportDolby.ToString() + " - CapabilityResponse:" + requestTask.Result);
                    return bSupportDolby;
                }
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, e.Message);
            }
            return false;
        }
        /// <summary>
        /// getSupport runs before the base constructor, so the support flag is fixed once, when the
        /// object is created.
        /// </summary>
        public DolbyControl(bool gameModeSupport) : base(getSupport(), gameModeSupport)
        {
            Logger.Log(Logger.LogSeverity.Info, "{0} bsupport={1} gameModeSupport={2}"
                , getName(), isSupport(), getGameModeSupport());
        }

        public override string getName()
        {
            return "DolbyControl";
        }

        public override OP_TYPE getStatus()
        {
            return OP_TYPE.None;
        }

        public override bool HandleEvent(EventType evtype)
        {
            return true;
        }

        public override bool setStatus(OP_TYPE optype)
        {
            // Open maps to Gamemode "On". Every other OP_TYPE, including None, maps to "Off", and
            // the log shows "Close" for those cases.
            Logger.Log(Logger.LogSeverity.Info, getName() + " setStatus: " + ((optype == OP_TYPE.Open) ? "Open" : "Close"));
            var requestTask = AsyncCall.callPluginFuncAsync(
                        new ContractRequest
                        {
                            Name = ContractConstants.Get.ContractName,
                            Command = new ContractCommandRequest
                            {
                                Name = ContractConstants.Get.CommandNameSetDolbyStatus,
                                Parameter = Serializer.Serialize(new DolbyStatusInformation
                                {
                                    Gamemode = (optype == OP_TYPE.Open) ? "On" : "Off"
                                }),
                                RequestType = string.Empty
                            }
                        }, 1);
            requestTask.Wait();
            // Success means only that a non-null reply came back, and the reply's content is not
            // inspected. Exceptions from the call are not caught here, so they propagate to the
            // caller.
            if (requestTask != null && requestTask.Result != null)
            {
                return true;
            }
            return false;
        }
    }
}
