/*
 * Answers broker contract requests about processor and memory overclocking by calling an
 * OverClockAgent and wrapping each result in a finished broker response. Each public async handler
 * awaits a private helper that builds its response synchronously. Getters read from the agent and
 * serialize the reply. Setters deserialize the request parameter, pass it to the agent and
 * serialize the common response it returns. The contract version and data type tag come from
 * either the GameCommon or the OverClock constants, matching the payload type. Turning auto mode
 * on also switches overclocking off when a registry value shows it active.
 */
using Evritra.Modern.ImController.EventLogging;
using Evritra.Modern.ImController.ImClient;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;
using System;
using System.Management;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Printing;
using Microsoft.Win32;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Contracts.GameCommon;
using System.Net.Sockets;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    /// <summary>
    /// Broker-facing handler set for overclocking requests: each request is answered in one step,
    /// with no progress reports.
    /// </summary>
    class OverclockRequestResponder
    {
        /// <summary>
        /// Agent that every handler except the event registration calls; assigned once in the
        /// constructor and never replaced.
        /// </summary>
        OverClockAgent _OverClock = null;

        
        public OverclockRequestResponder()
        {
            // Takes the agent from OverClockAgent.GetInstance(), so the handlers in this class
            // talk to whatever instance that call returns.
            _OverClock = OverClockAgent.GetInstance();
        }


        /// <summary>
        /// The intermediate callback and the cancellation token are accepted for the broker
        /// signature but not used; the awaited task is already complete, so the await never
        /// suspends.
        /// </summary>
        public async Task<BrokerResponseTask> OverClockGetCapabilityAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction,
    CancellationToken cancellationToken)
        {
            return await GetAndReplyWithOverClockCapabilityAsync(request);
        }

        /// <summary>
        /// Builds the whole response on the calling thread and returns it through Task.FromResult,
        /// so no work is scheduled.
        /// </summary>
        private Task<BrokerResponseTask> GetAndReplyWithOverClockCapabilityAsync(ContractRequest request)
        {
            ContractResponse response = null;
            // Capability data comes from the agent, so its serialized form is sent back unchanged.
            CapabilityResponse response_Status = _OverClock.GetCapability();
            string serializedData = response_Status.Serialize();

            // The capability payload is tagged with the GameCommon contract version and data type,
            // unlike the status payloads, which use the OverClock constants.
            response = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = serializedData,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeCapabilityResponse
                }
            };
            // Marked complete at 100 percent so the broker treats this as the final reply;
            // KeepAliveMinutes is the largest int value.
            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = response,
                KeepAliveMinutes = Int32.MaxValue,
            });
        }



        public async Task<BrokerResponseTask> OverClockGetOCStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction,
CancellationToken cancellationToken)
        {
            return await GetAndReplyWithOverClockGetOCStatusAsync(request);
        }

        private Task<BrokerResponseTask> GetAndReplyWithOverClockGetOCStatusAsync(ContractRequest request)
        {
            ContractResponse response = null;
            // The agent's status query is always given a null ReservedInformation here.
            ReservedInformation reservedInformation = null;
            Contracts.OverClock.OverClockSetStatus response_Status = _OverClock.GetOCStatus(reservedInformation);
            string serializedData = response_Status.Serialize();

            // Status replies carry the OverClock contract version and the OverClockSetStatus data
            // type tag so the client can pick the right deserializer.
            response = new ContractResponse
            {
                ContractVersion = Contracts.OverClock.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = serializedData,
                    DataType = Contracts.OverClock.ContractConstants.Get.DataTypeOverClockSetStatus
                }
            };
            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = response,
                KeepAliveMinutes = Int32.MaxValue,
            });
        }



        public async Task<BrokerResponseTask> OverClockSetOCStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction,
CancellationToken cancellationToken)
        {
            return await GetAndReplyWithOverClockSetOCStatusAsync(request);
        }

        private Task<BrokerResponseTask> GetAndReplyWithOverClockSetOCStatusAsync(ContractRequest request)
        {
            ContractResponse response = null;
            // The request parameter is the serialized set request; it is decoded inside the try
            // below.
            var deserializedData = request.Command.Parameter;
            Contracts.OverClock.OverClockSetRequest osr = null;

            try
            {
                osr = deserializedData.Deserialize<Contracts.OverClock.OverClockSetRequest>();
                // Whatever reason the client sent is overwritten, so every processor change
                // through this path reaches the agent tagged "UserTrigger".
                osr.Reason = "UserTrigger";
            }
            catch
            {
                // If the parameter cannot be deserialized, a completed task with no
                // ContractResponse is returned, so the agent is never called and the client
                // receives no payload.
                return Task.FromResult(new BrokerResponseTask
                {
                    IsComplete = true,
                    PercentageComplete = 100,
                    KeepAliveMinutes = Int32.MaxValue,
                });
            }
            // Only deserialization is guarded; an exception thrown by the agent during SetOCStatus
            // is not caught here and leaves this handler.
            Contracts.GameCommon.GamingZoneCommonResponse response_Status = _OverClock.SetOCStatus(osr);
            string serializedData = response_Status.Serialize();

            response = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = serializedData,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse
                }
            };
            // Same completion values as the getters: one final reply, 100 percent,
            // KeepAliveMinutes set to the largest int.
            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = response,
                KeepAliveMinutes = Int32.MaxValue,
            });
        }

        public async Task<BrokerResponseTask> OverClockGetMemOCStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction,
CancellationToken cancellationToken)
        {
            return await GetAndReplyWithOverClockGetMemOCStatusAsync(request);
        }

        private Task<BrokerResponseTask> GetAndReplyWithOverClockGetMemOCStatusAsync(ContractRequest request)
        {
            ContractResponse response = null;
            // The memory status query takes no arguments, unlike the processor status query.
            Contracts.OverClock.OverClockMemoryOCStatus response_Status = _OverClock.GetMemOCStatus();
            string serializedData = response_Status.Serialize();

            response = new ContractResponse
            {
                ContractVersion = Contracts.OverClock.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = serializedData,
                    DataType = Contracts.OverClock.ContractConstants.Get.DataTypeOverClockMemoryOCStatus
                }
            };
            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = response,
                KeepAliveMinutes = Int32.MaxValue,
            });
        }


        public async Task<BrokerResponseTask> OverClockSetMemOCStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction,
CancellationToken cancellationToken)
        {
            return await GetAndReplyWithOverClockSetMemOCStatusAsync(request);
        }

        /// <summary>
        /// Same flow as the processor set handler, but the memory request keeps whatever Reason the
        /// client supplied.
        /// </summary>
        private Task<BrokerResponseTask> GetAndReplyWithOverClockSetMemOCStatusAsync(ContractRequest request)
        {
            ContractResponse response = null;
            var deserializedData = request.Command.Parameter;
            Contracts.OverClock.OverClockSetRequest osr = null;

            try
            {
                osr = deserializedData.Deserialize<Contracts.OverClock.OverClockSetRequest>();
            }
            catch
            {
                // A parameter that cannot be deserialized yields a completed task with no
                // ContractResponse, and SetMemOCStatus is not called.
                return Task.FromResult(new BrokerResponseTask
                {
                    IsComplete = true,
                    PercentageComplete = 100,
                    KeepAliveMinutes = Int32.MaxValue,
                });
            }
            // Memory settings go through SetMemOCStatus; its common response becomes the reply
            // payload.
            Contracts.GameCommon.GamingZoneCommonResponse response_Status = _OverClock.SetMemOCStatus(osr);
            string serializedData = response_Status.Serialize();

            response = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = serializedData,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse
                }
            };
            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = response,
                KeepAliveMinutes = Int32.MaxValue,
            });
        }

        public async Task<BrokerResponseTask> OverClockGetXtuInfoAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction,
CancellationToken cancellationToken)
        {
            return await GetAndReplyWithOverClockGetXtuInfoAsync(request);
        }

        private Task<BrokerResponseTask> GetAndReplyWithOverClockGetXtuInfoAsync(ContractRequest request)
        {
            ContractResponse response = null;
            // Tuning-driver state is read from GetXtuStatus and tagged with the XtuServiceStatus
            // data type.
            Contracts.OverClock.DriverStatus response_Status = _OverClock.GetXtuStatus();
            string serializedData = response_Status.Serialize();

            response = new ContractResponse
            {
                ContractVersion = Contracts.OverClock.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = serializedData,
                    DataType = Contracts.OverClock.ContractConstants.Get.DataTypeOverClockXtuServiceStatus
                }
            };
            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = response,
                KeepAliveMinutes = Int32.MaxValue,
            });
        }



        /// <summary>
        /// Subscribes the client to status-change notifications through the event object on the
        /// agent. Unlike the other handlers, it passes on the intermediate callback and the
        /// cancellation token.
        /// </summary>
        public async Task<BrokerResponseTask> OverClockRegisterOCStatusChangeEventAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            BrokerResponseTask responseTaskAsObject = null;
            try
            {
                // Calls GetInstance again rather than reading the field. The lambda builds each
                // payload from GetOCStatusChangeResponse, and the result of CreateEventResponse is
                // returned as this handler's response.
                responseTaskAsObject = await OverClockAgent.GetInstance().m_OCStatusChangeEvent.CreateEventResponse(
                    () => { return (OverClockAgent.GetInstance()).GetOCStatusChangeResponse(); }
                    , intermediateResponseFunction, cancellationToken);
            }
            catch (Exception exc)
            {
                // Any failure while registering is logged, and the client gets ContractUtility's
                // empty response instead of an exception.
                Logger.Log(Logger.LogSeverity.Error, "OC OverClockRegisterOCStatusChangeEventAsync" + exc.Message);
                responseTaskAsObject = ContractUtility.GetEmptyResponse();
            }

            return responseTaskAsObject;
        }


        public async Task<BrokerResponseTask> SetAutoStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction,
CancellationToken cancellationToken)
        {
            return await SetAndReplyWithAutoStatusAsync(request);
        }

        private Task<BrokerResponseTask> SetAndReplyWithAutoStatusAsync(ContractRequest request)
        {
            ContractResponse response = null;
            // Deserialization here is not wrapped in a try, so a malformed parameter throws out of
            // this handler instead of producing an empty reply.
            Contracts.GameCommon.CommonAutoStatusInformation selection = request.Command.Parameter.Deserialize<Contracts.GameCommon.CommonAutoStatusInformation>();
            int index = 0;

            // IsStart is matched against "On" without regard to case. Any other value, for example
            // "off" or "Enabled", leaves index at 0.
            if (string.Equals(selection.IsStart,"On",StringComparison.CurrentCultureIgnoreCase))
            {
                index = 1;
            }
            // The auto setting is applied before overclocking is checked, and its result is the
            // only one sent back to the client.
            Contracts.GameCommon.GamingZoneCommonResponse response_Status = _OverClock.SetAutoButtonStatus(index);

            // Only turning auto on can force overclocking off; turning it off leaves the current
            // overclock state alone.
            if(index == 1)
            {
                int ocsModeA = 0;
                // GetRegistryInt reports whether the read succeeded and fills ocsModeA through
                // ref. Overclocking is switched off only if the read succeeds and the value is 1.
                // If the value is 0, or the value cannot be read, nothing more happens.
                if (RegistryHelper.GetInstance().GetRegistryInt(Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\OverClockPlugin\OCModeChangeEvent", "OCMode", ref ocsModeA) && ocsModeA == 1)
                {
                    try
                    {
                        // The request turns OCMode off and uses the same "UserTrigger" reason as
                        // the processor set handler.
                        var osr = new Contracts.OverClock.OverClockSetRequest() { OCMode = false, Reason = "UserTrigger" };
                        // The result of this call is discarded, and an exception is only logged,
                        // so the reply reports success or failure of the auto setting alone.
                        _OverClock.SetOCStatus(osr);
                    }
                    catch (Exception exce)
                    {
                        Logger.Log(Logger.LogSeverity.Error, "AutoStatus " + exce.Message);
                    }
                }
            }

            string serializedData = response_Status.Serialize();

            response = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = serializedData,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse
                }
            };
            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = response,
                KeepAliveMinutes = Int32.MaxValue,
            });
        }
        public async Task<BrokerResponseTask> GetAutoStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction,
CancellationToken cancellationToken)
        {
            return await GetAndReplyWithAutoStatusAsync(request);
        }

        private Task<BrokerResponseTask> GetAndReplyWithAutoStatusAsync(ContractRequest request)
        {
            ContractResponse response = null;
            // Auto state is read straight from the agent and sent with the
            // CommonAutoStatusResponse tag.
            Contracts.GameCommon.CommonAutoStatusInformation response_Status = _OverClock.GetAutoButtonStatus();
            string serializedData = response_Status.Serialize();

            response = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = serializedData,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeCommonAutoStatusResponse
                }
            };
            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = response,
                KeepAliveMinutes = Int32.MaxValue,
            });
        }

        public async Task<BrokerResponseTask> OverClockSetOCParametersAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction,
CancellationToken cancellationToken)
        {
            return await GetAndReplyWithOverClockSetOCParametersAsync(request);
        }

        /// <summary>
        /// Takes an OverClockParameterList instead of a set request; decoding and the empty reply
        /// on failure follow the set handlers above.
        /// </summary>
        private Task<BrokerResponseTask> GetAndReplyWithOverClockSetOCParametersAsync(ContractRequest request)
        {
            ContractResponse response = null;
            var deserializedData = request.Command.Parameter;
            Contracts.OverClock.OverClockParameterList osr = null;

            try
            {
                osr = deserializedData.Deserialize<Contracts.OverClock.OverClockParameterList>();
            }
            catch
            {
                // Undecodable parameters end the request here with no ContractResponse, and
                // SetOCParameters is not called.
                return Task.FromResult(new BrokerResponseTask
                {
                    IsComplete = true,
                    PercentageComplete = 100,
                    KeepAliveMinutes = Int32.MaxValue,
                });
            }
            // SetOCParameters receives the decoded list as is; nothing in this handler checks or
            // adjusts the values first.
            Contracts.GameCommon.GamingZoneCommonResponse response_Status = _OverClock.SetOCParameters(osr);
            string serializedData = response_Status.Serialize();

            response = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = serializedData,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse
                }
            };
            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = response,
                KeepAliveMinutes = Int32.MaxValue,
            });
        }

        public async Task<BrokerResponseTask> OverClockGetOCParametersAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction,
CancellationToken cancellationToken)
        {
            return await GetAndReplyWithOverClockGetOCParametersAsync(request);
        }

        private Task<BrokerResponseTask> GetAndReplyWithOverClockGetOCParametersAsync(ContractRequest request)
        {
            ContractResponse response = null;
            // The parameter query is always given a null ReservedInformation, as in the status
            // query.
            ReservedInformation reservedInformation = null;
            Contracts.OverClock.OverClockParameterList response_Status = _OverClock.GetOCParameters(reservedInformation);
            string serializedData = response_Status.Serialize();

            // The parameter list goes back under the OverClock contract version with the
            // OverClockParamterList data type tag, the same type the set handler accepts.
            response = new ContractResponse
            {
                ContractVersion = Contracts.OverClock.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = serializedData,
                    DataType = Contracts.OverClock.ContractConstants.Get.DataTypeOverClockParamterList
                }
            };
            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = response,
                KeepAliveMinutes = Int32.MaxValue,
            });
        }

    }
}
