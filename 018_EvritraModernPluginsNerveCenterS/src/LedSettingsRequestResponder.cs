/*
 * Answers LED-settings broker requests by handing each one to the agent obtained in the
 * constructor and wrapping the agent's result in a BrokerResponseTask. Each public Async entry
 * point awaits a private helper. Where the command takes input, the helper deserializes
 * request.Command.Parameter. It then calls one agent method, serializes the agent's reply into
 * ResponseData.Data, and tags it with a contract version and a data type. The helpers do all their
 * work synchronously and return Task.FromResult, so each of their replies is already complete at
 * 100 percent. Only the profile-change registration passes the intermediate-response callback and
 * the cancellation token onward, to the agent's event list.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Contracts.LedSet;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Plugins.GamingUtilities;
using ContractConstants = Evritra.Modern.Contracts.GameCommon.ContractConstants;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    class LedSettingsRequestResponder
    {
        /// <summary>
        /// Fetched once through LedSettingsAgent.GetInstance in the constructor, so every handler
        /// of one responder calls the same agent object.
        /// </summary>
        private LedSettingsAgent _LedSettings;
        public LedSettingsRequestResponder()
        {
            _LedSettings = LedSettingsAgent.GetInstance();
        }
        /// <summary>
        /// intermediateResponseFunction and cancellationToken are not used. The await only unwraps
        /// the task the helper has already completed, so the call finishes without yielding.
        /// </summary>
        public async Task<BrokerResponseTask> LedSettingsGetCapabilityAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await GetAndReplyWithLedSettingsCapabilityAsync(request);
        }
        Task<BrokerResponseTask> GetAndReplyWithLedSettingsCapabilityAsync(ContractRequest request)
        {
            ContractResponse m_ContractResponse = null;
            // Capability queries read no request payload, and the request argument passed to this
            // helper is not used.
            LedCapabiltyResponse capabilityResponse = _LedSettings.GetCapability();

            string response = Serializer.Serialize<LedCapabiltyResponse>(capabilityResponse);

            // The version comes from the GameCommon ContractConstants alias, and the data type
            // labels Data as a capability response.
            m_ContractResponse = new ContractResponse
            {
                ContractVersion = ContractConstants.Get.ContractVersion,
                Response = new ResponseData()
                {
                    Data = response,
                    DataType = ContractConstants.Get.DataTypeCapabilityResponse
                }
            };

            // IsComplete with PercentageComplete 100 makes this a single finished reply rather
            // than a progress step. The keep-alive is set to the largest value an int can hold.
            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = m_ContractResponse,
                KeepAliveMinutes = Int32.MaxValue
            });
        }

        public async Task<BrokerResponseTask> LedSettingsGetCapabilityByWMIAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await GetAndReplyWithLedSettingsCapabilityByWMIAsync(request);
        }
        Task<BrokerResponseTask> GetAndReplyWithLedSettingsCapabilityByWMIAsync(ContractRequest request)
        {
            ContractResponse m_ContractResponse = null;
            // The WMI path yields LedAllInformation instead of LedCapabiltyResponse, yet the reply
            // below uses the same capability data type as the plain capability query.
            LedAllInformation allInfo = _LedSettings.GetCapabilityByWMI();

            string response = Serializer.Serialize<LedAllInformation>(allInfo);

            m_ContractResponse = new ContractResponse
            {
                ContractVersion = ContractConstants.Get.ContractVersion,
                Response = new ResponseData()
                {
                    Data = response,
                    DataType = ContractConstants.Get.DataTypeCapabilityResponse
                }
            };

            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = m_ContractResponse,
                KeepAliveMinutes = Int32.MaxValue
            });
        }
        public async Task<BrokerResponseTask> LedSettingsSetandSaveLedStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await GetAndReplyWithLedSettingsSetandSaveLedStatusAsync(request);
        }
        Task<BrokerResponseTask> GetAndReplyWithLedSettingsSetandSaveLedStatusAsync(ContractRequest request)
        {
            ContractResponse m_ContractResponse = null;
            LedInformationRequestCS receivedMessage = null;
            // A deserialization failure is swallowed and receivedMessage stays null, so
            // SetandSaveLedStatus is called with null. This also happens when request.Command is
            // null, because the resulting NullReferenceException is caught by the same block.
            try
            {
                receivedMessage = Serializer.Deserialize<LedInformationRequestCS>(request.Command.Parameter);
            }
            catch
            {
            }
            // The agent's GamingZoneCommonResponse is serialized as it is, so success or failure
            // travels inside Data. The wrapper is marked complete either way.
            GamingZoneCommonResponse response = _LedSettings.SetandSaveLedStatus(receivedMessage);
            string responseStr = Serializer.Serialize(response);
            m_ContractResponse = new ContractResponse
            {
                ContractVersion = ContractConstants.Get.ContractVersion,
                Response = new ResponseData()
                {
                    Data = responseStr,
                    DataType = ContractConstants.Get.DataTypeGamingZoneCommonResponse
                }
            };

            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = m_ContractResponse,
                KeepAliveMinutes = Int32.MaxValue
            });


        }
        public async Task<BrokerResponseTask> LedSettingsSetLedProfileIDAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await GetAndReplyWithLedSettingsSetLedProfileIDAsync(request);
        }

        Task<BrokerResponseTask> GetAndReplyWithLedSettingsSetLedProfileIDAsync(ContractRequest request)
        {
            ContractResponse m_ContractResponse = null;
            LedSetProfileIDRequestCS receivedMessage = null;
            try
            {
                // As with the other setters, a bad parameter leaves receivedMessage null, and
                // SetLedProfileID receives null.
                receivedMessage = Serializer.Deserialize<LedSetProfileIDRequestCS>(request.Command.Parameter);
            }
            catch
            {
            }
            LedInformationResponseCS response = _LedSettings.SetLedProfileID(receivedMessage);
            string responseStr = Serializer.Serialize(response);
            // The version comes from the GameCommon constants, while the data type comes from the
            // LedSet constants, matching the LedInformationResponseCS payload.
            m_ContractResponse = new ContractResponse
            {
                ContractVersion = ContractConstants.Get.ContractVersion,
                Response = new ResponseData()
                {
                    Data = responseStr,
                    DataType = Modern.Contracts.LedSet.ContractConstants.Get.DataTypeLedInformationResponse
                }
            };

            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = m_ContractResponse,
                KeepAliveMinutes = Int32.MaxValue
            });


        }
        public async Task<BrokerResponseTask> LedSettingsReadLedProfileByIDAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await GetAndReplyWithLedSettingsReadLedProfileByIDAsync(request);
        }

        Task<BrokerResponseTask> GetAndReplyWithLedSettingsReadLedProfileByIDAsync(ContractRequest request)
        {
            ContractResponse m_ContractResponse = null;
            LedReadProfileRequestCS receivedMessage = null;
            try
            {
                receivedMessage = Serializer.Deserialize<LedReadProfileRequestCS>(request.Command.Parameter);
            }
            catch
            {
            }
            LedInformationResponseCS response = _LedSettings.ReadLedProfileByID(receivedMessage);
            string responseStr = Serializer.Serialize(response);
            // Unlike SetLedProfileID, both the version and the data type here come from the LedSet
            // constants.
            m_ContractResponse = new ContractResponse
            {
                ContractVersion = Modern.Contracts.LedSet.ContractConstants.Get.ContractVersion,
                Response = new ResponseData()
                {
                    Data = responseStr,
                    DataType = Modern.Contracts.LedSet.ContractConstants.Get.DataTypeLedInformationResponse
                }
            };

            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = m_ContractResponse,
                KeepAliveMinutes = Int32.MaxValue
            });


        }

        public async Task<BrokerResponseTask> LedSettingsSetLedDefaultProfileByIDAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await GetAndReplyWithSetLedDefaultProfileByIDAsync(request);
        }
        Task<BrokerResponseTask> GetAndReplyWithSetLedDefaultProfileByIDAsync(ContractRequest request)
        {
            ContractResponse m_ContractResponse = null;
            LedReadProfileRequestCS receivedMessage = null;
            try
            {
                // Setting the default profile reuses LedReadProfileRequestCS, the request type of
                // ReadLedProfileByID, so both commands accept the same parameter shape.
                receivedMessage = Serializer.Deserialize<LedReadProfileRequestCS>(request.Command.Parameter);
            }
            catch
            {
            }
            LedInformationResponseCS response = _LedSettings.SetLedDefaultProfileByID(receivedMessage);
            string responseStr = Serializer.Serialize(response);
            m_ContractResponse = new ContractResponse
            {
                ContractVersion = Modern.Contracts.LedSet.ContractConstants.Get.ContractVersion,
                Response = new ResponseData()
                {
                    Data = responseStr,
                    DataType = Modern.Contracts.LedSet.ContractConstants.Get.DataTypeLedInformationResponse
                }
            };

            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = m_ContractResponse,
                KeepAliveMinutes = Int32.MaxValue
            });

        }
        public async Task<BrokerResponseTask> LedSettingsSetLedBrightnessStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await GetAndReplyWithSetLedBrightnessStatusAsync(request);
        }

        Task<BrokerResponseTask> GetAndReplyWithSetLedBrightnessStatusAsync(ContractRequest request)
        {
            ContractResponse m_ContractResponse = null;
            LedBrightnessRequestCS receivedMessage = null;
            try
            {
                receivedMessage = Serializer.Deserialize<LedBrightnessRequestCS>(request.Command.Parameter);
            }
            catch
            {
            }
            // Brightness replies use the common GameCommon response and data type, like
            // SetandSaveLedStatus, not the LED-information type used by the profile commands.
            GamingZoneCommonResponse response = _LedSettings.SetLedBrightnessStatus(receivedMessage);
            string responseStr = Serializer.Serialize(response);
            m_ContractResponse = new ContractResponse
            {
                ContractVersion = ContractConstants.Get.ContractVersion,
                Response = new ResponseData()
                {
                    Data = responseStr,
                    DataType = ContractConstants.Get.DataTypeGamingZoneCommonResponse
                }
            };

            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = m_ContractResponse,
                KeepAliveMinutes = Int32.MaxValue
            });

        }  
         public async Task<BrokerResponseTask> LedSettingRegisterProfileChangeEventAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            BrokerResponseTask tasks = null;
            try
            {
                // GetProfileChangeResponse is passed as a method group, so it is not invoked here.
                // The event list receives it together with the caller's intermediate callback and
                // token.
                tasks = await _LedSettings.m_LedProfileChangeEvent.CreateEventResponse(_LedSettings.GetProfileChangeResponse, intermediateResponseFunction, cancellationToken);
            }
            catch (Exception ex)
            {
                // Any exception from registration is logged with its message appended directly
                // after the method name. The caller then gets ContractUtility's empty response
                // instead of the exception.
                Logger.Log(Logger.LogSeverity.Error, ($"led LedSettingRegisterProfileChangeEventAsync{ex.Message}"));
                tasks = ContractUtility.GetEmptyResponse();

            }
            return tasks;
        }
    }
}
