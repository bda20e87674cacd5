/*
 * Answers power-profile contract requests and session and registry events. It turns serialized
 * request parameters into calls on a power-plan agent, an agenda agent and a USB-charge agent,
 * then serializes what those agents report into responses. Each contract handler deserializes
 * request.Command.Parameter where it needs input, reads or changes state through an agent, and
 * wraps the serialized result with CreateContractResponse into an already completed broker task.
 * Each Set handler ends by calling a Get handler. The exception is the performance computation in
 * SetPowerPlan, which replies with its own result. Session lock and unlock events dim the screen
 * and shorten the disk timeout, keeping the prior values in the current user's registry between
 * the two events.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Utilities;
using Evritra.Modern.Utilities.Services;

// Contract definitions for DPM
using PPContractConstants = Evritra.Modern.Contracts.PowerProfile.ContractConstants;
using PPRequest = Evritra.Modern.Contracts.PowerProfile.PowerProfileRequest;
using PPResponse = Evritra.Modern.Contracts.PowerProfile.PowerProfileResponse;
using AllPowerPlansResponse = Evritra.Modern.Contracts.PowerProfile.AllPowerPlansResponse;
using CapabilityResponse = Evritra.Modern.Contracts.PowerProfile.CapabilityResponse;
using AllPowerAgendaResponse = Evritra.Modern.Contracts.PowerProfile.AllPowerAgendaResponse;
using PwrExceptRequest = Evritra.Modern.Contracts.PowerProfile.PowerAgendaExceptionRequest;
using PwrExceptResponse = Evritra.Modern.Contracts.PowerProfile.PowerAgendaExceptionResponse;

using Evritra.Modern.ImController.ImClient.Models;

using Evritra.Modern.CoreTypes.Events.WindowMessage;
using Evritra.Modern.CoreTypes.Events.Registry;

namespace Evritra.Modern.Plugins.ThinkDPMPlugin
{
    partial class RequestResponder : IDisposable
    {
        /// <summary>
        /// The three agents are assigned only in the constructor and then shared by every handler,
        /// which calls them without any null check.
        /// </summary>
        private PowerPlanAgent _powerAgent = null;
        private PowerAgendaAgent _agendaAgent = null;
        private USBChargeAgent _uchargeAgent = null;

        /// <summary>
        /// Fetches the agents through their getInstance methods. It then passes setProdid the
        /// folder holding the assembly that defines this object's runtime type, so the path follows
        /// wherever that assembly was loaded from.
        /// </summary>
        public RequestResponder()
        {
            _uchargeAgent = USBChargeAgent.getInstance();
            _powerAgent = PowerPlanAgent.getInstance();
            _agendaAgent = PowerAgendaAgent.getInstance();

            // Set the product id into the DPMESRV.exe.
            setProdid(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(GetType()).Location));
        }

        private void ReleaseResources()
        {
        }

        /// <summary>
        /// Builds the capability flags starting from None. Power agenda and power plan are added
        /// unconditionally, while the two USB flags depend on what the USB-charge agent reports.
        /// For example, a machine with USB charging but no rapid charging yields
        /// IsPowerAgendaCapable | IsPowerPlanCapable | IsUSBChargingCapable.
        /// </summary>
        public Task<BrokerResponseTask> GetCapability(ContractRequest request, Func<string, bool> intermediateResponseFunction, System.Threading.CancellationToken cancellationToken)
        {                       
            CapabilityResponse capResp = new CapabilityResponse();
            capResp.Capabilities = Contracts.PowerProfile.CapabilityType.None;

            // The Power Agenda and power plan, they both are OE capability supported
            capResp.Capabilities |= Contracts.PowerProfile.CapabilityType.IsPowerAgendaCapable;
            capResp.Capabilities |= Contracts.PowerProfile.CapabilityType.IsPowerPlanCapable;
                        
            if (_uchargeAgent.SupportUSBCharge())
                capResp.Capabilities |= Contracts.PowerProfile.CapabilityType.IsUSBChargingCapable;

            if (_uchargeAgent.SupportUSBRapidCharge())
                capResp.Capabilities |= Contracts.PowerProfile.CapabilityType.IsUSBRapidChargingCapable;
                                    
            // The serialized text becomes the response data, and the data type constant labels it
            // as a capability response so the receiver knows which contract type it holds.
            String s = Serializer.Serialize<CapabilityResponse>(capResp);

            return CreateContractResponse(s, PPContractConstants.Get.DataTypeCapabilityResponse);
        }

        /// <summary>
        /// Handles the Set request for USB Charge Mode
        /// </summary>
        /// <param name="request"></param>
        /// <param name="intermediateResponseFunction"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> SetUSBChargeMode(ContractRequest request, Func<string, bool> intermediateResponseFunction, System.Threading.CancellationToken cancellationToken)
        {
            // Both status fields are nullable, and a null field leaves that setting untouched, so
            // a caller can change just one of the two modes. A request for a feature the hardware
            // lacks is dropped without any error reaching the caller.
            PPRequest req = Serializer.Deserialize<PPRequest>(request.Command.Parameter);

            // Handle the USB Charge setting request.
            if (null != req.USBChargingModeStatus) 
            {
                if (_uchargeAgent.SupportUSBCharge())
                {
                    // Setting the USB Charge mode
                    _uchargeAgent.EnableUSBCharge(
                        (Contracts.PowerProfile.USBChargingModeStatusType.Enable
                        == req.USBChargingModeStatus) ? true : false
                    );
                }
            }

            // Handle the USB Rapid Charge setting request
            if (null != req.USBRapidChargingModeStatus) 
            {
                // As with plain USB charging, only the value Enable passes true; any other status
                // value disables rapid charging.
                if (_uchargeAgent.SupportUSBRapidCharge())
                {
                    // Setting the USB Rapid Charge mode
                    _uchargeAgent.EnableRapidCharge(
                        (Contracts.PowerProfile.USBChargingModeStatusType.Enable
                        == req.USBRapidChargingModeStatus) ? true : false
                    );
                }
            }   
            
            // return the current USB Charge Mode
            return GetUSBChargeMode(request, intermediateResponseFunction, cancellationToken);
        }

        /// <summary>
        /// Handle the request to get power plan.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="intermediateResponseFunction"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> GetPowerPlan(ContractRequest request, Func<string, bool> intermediateResponseFunction, System.Threading.CancellationToken cancellationToken)
        {
            // The AC timeouts come back from the agent as unsigned numbers and are sent as decimal
            // strings. These are the same string fields that SetPowerPlan later parses with
            // UInt32.Parse.
            PPResponse resp = new PPResponse();
            resp.ActivePowerPlanName = _powerAgent.GetActivePowerPlanName();

            /***********************************************
             *  Get power plan settings. 
                For this preloaded version, machine only AC powered, 
                eg. we only send the AC timeout settings.
             **********************************************/
            PowerTimeoutSettings power_timeouts = _powerAgent.GetTimeoutSettings();
          
            resp.HDDTimeoutMinutesAC = power_timeouts.iHddTimeoutMinutesAC.ToString();
            resp.HiberTimeoutMinutesAC = power_timeouts.iHiberTimeoutMinutesAC.ToString();
            resp.SuspendTimeoutMinutesAC = power_timeouts.iSuspendTimeoutMinutesAC.ToString();
            resp.VideoTimeoutMinutesAC = power_timeouts.iVideoTimeoutMinutesAC.ToString();

            // The agent's boolean is mapped onto the contract's YesNoType: true gives Yes, false
            // gives No.
            Evritra.Modern.Contracts.PowerProfile.YesNoType yno = (_powerAgent.GetScreenLockBrightnessChangeSetting())
                ? Evritra.Modern.Contracts.PowerProfile.YesNoType.Yes : Evritra.Modern.Contracts.PowerProfile.YesNoType.No;
            resp.DbcOnLockEvent = yno;

            // Both locals start at their enum defaults and are filled through ref by
            // GetGlobalSettings. If the agent leaves one unassigned, its default value is what
            // gets sent.
            Evritra.Modern.Contracts.PowerProfile.PowerButtonActionType pwactionType = default(Evritra.Modern.Contracts.PowerProfile.PowerButtonActionType);
            Evritra.Modern.Contracts.PowerProfile.YesNoType standbyType = default(Evritra.Modern.Contracts.PowerProfile.YesNoType);

            _powerAgent.GetGlobalSettings(ref pwactionType, ref standbyType);
            resp.PowerButtonAction = pwactionType;
            resp.PasswordOnStandby = standbyType;

            resp.PowerMeter = _uchargeAgent.GetPowerMeter();
                                   
            string xml = Serializer.Serialize<PPResponse>(resp);

            return CreateContractResponse(xml, PPContractConstants.Get.DataTypePowerProfileResponse);
        }

        /// <summary>
        /// Handle the request to save the power plan settings.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="intermediateResponseFunction"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> SetPowerPlan(ContractRequest request, Func<string, bool> intermediateResponseFunction, System.Threading.CancellationToken cancellationToken)
        {
            // Dispatches on PowerPlanAction. Any action without its own case falls to default,
            // which saves the AC timeouts and may switch the active plan. Exceptions from parsing
            // or from the agent are not caught here and leave the handler.
            PPRequest reqPwader = Serializer.Deserialize<PPRequest>(request.Command.Parameter);
            switch (reqPwader.PowerPlanAction) {
                case Contracts.PowerProfile.PowerPlanActionType.NewPowerPlan:
                    {
                        // Create new power plan {based on current} and set it active
                        NewPowerPlanSettings newPowerPlan = new NewPowerPlanSettings();
                        newPowerPlan.strPlanName = reqPwader.NewPowerPlanName;
                        // A missing CpuSpeed becomes 0. BrightNess and the four AC timeouts,
                        // however, go through UInt32.Parse, which throws on null, on non-numeric
                        // text and on negative or too-large values, so all five are required for
                        // this action.
                        newPowerPlan.cpuSpeed = reqPwader.CpuSpeed ?? 0;
                        newPowerPlan.iBrightness = UInt32.Parse(reqPwader.BrightNess);

                        newPowerPlan.powerSettings.iHddTimeoutMinutesAC = UInt32.Parse(reqPwader.HDDTimeoutMinutesAC);
                        newPowerPlan.powerSettings.iHiberTimeoutMinutesAC = UInt32.Parse(reqPwader.HiberTimeoutMinutesAC);
                        newPowerPlan.powerSettings.iSuspendTimeoutMinutesAC = UInt32.Parse(reqPwader.SuspendTimeoutMinutesAC);
                        newPowerPlan.powerSettings.iVideoTimeoutMinutesAC = UInt32.Parse(reqPwader.VideoTimeoutMinutesAC);
                        // The plan is created first and then activated by the same name, so
                        // activation relies on NewPowerPlan having stored it under strPlanName.
                        _powerAgent.NewPowerPlan(newPowerPlan);
                        
                        _powerAgent.SetActivePowerPlan(newPowerPlan.strPlanName);
                        break;
                    }

                case Contracts.PowerProfile.PowerPlanActionType.ModifyPowerPlan:
                    {
                        // Modify Power Plan {based on current}
                        NewPowerPlanSettings RenamePowerPlan = new NewPowerPlanSettings();
                        // PowerPlanName picks the existing plan and NewPowerPlanName supplies its
                        // new name. Unlike the new-plan case, the edited plan is not made active
                        // here, and the same five fields must parse as unsigned numbers.
                        RenamePowerPlan.strPlanName = reqPwader.PowerPlanName;
                        RenamePowerPlan.strNewPlanName = reqPwader.NewPowerPlanName;

                        RenamePowerPlan.cpuSpeed = reqPwader.CpuSpeed ?? 0;
                        RenamePowerPlan.iBrightness = UInt32.Parse(reqPwader.BrightNess);

                        RenamePowerPlan.powerSettings.iHddTimeoutMinutesAC = UInt32.Parse(reqPwader.HDDTimeoutMinutesAC);
                        RenamePowerPlan.powerSettings.iHiberTimeoutMinutesAC = UInt32.Parse(reqPwader.HiberTimeoutMinutesAC);
                        RenamePowerPlan.powerSettings.iSuspendTimeoutMinutesAC = UInt32.Parse(reqPwader.SuspendTimeoutMinutesAC);
                        RenamePowerPlan.powerSettings.iVideoTimeoutMinutesAC = UInt32.Parse(reqPwader.VideoTimeoutMinutesAC);
                        _powerAgent.EditPowerPlan(RenamePowerPlan);
                        break;
                    }

                // Restore, delete, import and export each forward one string field to the agent as
                // it arrives. No check is made here on the plan name or file path, and a null
                // passes straight through.
                case Contracts.PowerProfile.PowerPlanActionType.RestorePowerPlan:
                    {
                        // Restore a Power Plan
                        _powerAgent.RestorePowerPlan(reqPwader.PowerPlanName);
                        break;
                    }

                case Contracts.PowerProfile.PowerPlanActionType.DeletePowerPlan:
                    {
                         // Delete Power Plan
                        _powerAgent.DeletePowerPlan(reqPwader.PowerPlanName);
                        break;
                    }

                case Contracts.PowerProfile.PowerPlanActionType.ImportPowerPlan:
                    {
                        // Import a Power Plan
                        _powerAgent.ImportPowerPlan(reqPwader.FilePath);
                        break;
                    }

                case Contracts.PowerProfile.PowerPlanActionType.ExportPowerPlan:
                    {
                        // Export a Power Plan file
                        _powerAgent.ExportPowerPlan(reqPwader.FilePath);
                        break;
                    }

                // Each of the three settings is applied only when its field is present, so a
                // request can change any subset of them. The else branch belongs only to the last
                // check and does nothing.
                case Contracts.PowerProfile.PowerPlanActionType.SettingPowerButtonAction:
                    {
                        // "Power Button Action" setting 
                        // "Password on standby/resume" setting 

                         if (reqPwader.PowerButtonAction != null)
                        {
                            _powerAgent.SetPowerButtonAction(
                                (Contracts.PowerProfile.PowerButtonActionType)reqPwader.PowerButtonAction);                            
                        }

                        if (reqPwader.PasswordOnStandby != null)
                        {
                            _powerAgent.SetPwdOnStandbyResume(
                                (Contracts.PowerProfile.YesNoType)reqPwader.PasswordOnStandby);                            
                        }

                        if (reqPwader.DbcOnLockEvent != null)
                        {
                            // The nullable enum is unboxed and compared with Yes; any other value,
                            // including No, passes false.
                            _powerAgent.SetScreenLockBrightnessChangeSetting(
                                ((Contracts.PowerProfile.YesNoType)reqPwader.DbcOnLockEvent).Equals(Contracts.PowerProfile.YesNoType.Yes) ? true : false);
                        }
                        else
                        {
                            // requested settings not supported at this time.
                        }
                        break;
                    }
                // Unlike every other action, this one replies with its own response computed from
                // the requested CPU speed and brightness, and stores nothing. If either input is
                // missing, the case only breaks, and the caller receives the full plan list from
                // GetAllPowerPlans instead.
                case Contracts.PowerProfile.PowerPlanActionType.ComputePowerPerformance:
                    {
                        // CpuSpeed is known to be non-null here, so its cast cannot throw.
                        // BrightNess is still parsed with int.Parse, so non-numeric text throws
                        // out of the handler.
                        if (reqPwader.CpuSpeed != null && reqPwader.BrightNess != null)
                        {

                            // 'DPM calculation' setting
                            PowerUsageStruct power_usage = _powerAgent.ComputePowerPerformance((int)reqPwader.CpuSpeed, int.Parse(reqPwader.BrightNess));                            
                            PPResponse reply_power_usage = new PPResponse();

                            // Only these three fields are filled; every other field of the reply
                            // keeps the value PPResponse starts with.
                            reply_power_usage.Performance   = power_usage.iPerformance.ToString();      // compute value for performance
                            reply_power_usage.Temperature   = power_usage.iTemperature.ToString();      // compute value for comfort
                            reply_power_usage.PowerUsage    = power_usage.iPowerUsage.ToString();       // compute value for power usage

                            string s = Serializer.Serialize<PPResponse>(reply_power_usage);

                            return CreateContractResponse(s, PPContractConstants.Get.DataTypePowerProfileResponse);
                        }
                        else
                        {
                            // requested settings not supported at this time.
                        }
                        break;
                    }

                // The current timeouts are read first and then overlaid with the fields present in
                // the request. For example, a request whose only timeout is VideoTimeoutMinutesAC
                // "10" writes back the current HDD, hibernate and suspend timeouts with the video
                // timeout changed to 10.
                default:
                    {
                        // Save the power plan Timeout settings; a timeout that the request does not give stays as it is
                        PowerTimeoutSettings timeouts = _powerAgent.GetTimeoutSettings();
                        
                        if (null != reqPwader.HDDTimeoutMinutesAC)
                        {
                            timeouts.iHddTimeoutMinutesAC = UInt32.Parse(reqPwader.HDDTimeoutMinutesAC);
                        }

                        if (null != reqPwader.HiberTimeoutMinutesAC)
                        {
                            timeouts.iHiberTimeoutMinutesAC = UInt32.Parse(reqPwader.HiberTimeoutMinutesAC);
                        }

                        if (null != reqPwader.SuspendTimeoutMinutesAC)
                        {
                            timeouts.iSuspendTimeoutMinutesAC = UInt32.Parse(reqPwader.SuspendTimeoutMinutesAC);
                        }

                        if (null != reqPwader.VideoTimeoutMinutesAC)
                        {
                            timeouts.iVideoTimeoutMinutesAC = UInt32.Parse(reqPwader.VideoTimeoutMinutesAC);
                        }

                        // All four values are written in one call, after every parse has
                        // succeeded. A bad string in any field therefore throws before anything is
                        // saved.
                        _powerAgent.SetTimeoutSettings(timeouts);

                        // Field 'Active Power Plan' is empty will not set the plan
                        if (null != reqPwader.ActivePowerPlanName)
                        {
                            _powerAgent.SetActivePowerPlan(reqPwader.ActivePowerPlanName);
                        }
                        break;
                    }
            }

            // return the whole power plans has in the system.
            return GetAllPowerPlans(request, intermediateResponseFunction, cancellationToken);
        }

        /// <summary>
        /// Handle the request to get all the power plans, basically used for refresh the power plans.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="intermediateResponseFunction"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> GetAllPowerPlans(ContractRequest request, Func<string, bool> intermediateResponseFunction, System.Threading.CancellationToken cancellationToken)
        {
            // Reports the same global settings as GetPowerPlan plus the whole plan list, but
            // without the AC timeouts. SetPowerPlan uses it as its reply, so a change is answered
            // with a full refresh.
            AllPowerPlansResponse resp = new AllPowerPlansResponse(); ;
            resp.ActivePowerPlan = _powerAgent.GetActivePowerPlanName();

            //power button settings 
            Evritra.Modern.Contracts.PowerProfile.YesNoType standbyType = default(Evritra.Modern.Contracts.PowerProfile.YesNoType);
            Evritra.Modern.Contracts.PowerProfile.PowerButtonActionType psactionType = default(Evritra.Modern.Contracts.PowerProfile.PowerButtonActionType);
            _powerAgent.GetGlobalSettings(ref psactionType, ref standbyType);
            resp.PowerButtonAction = psactionType;
            resp.PasswordOnStandby = standbyType;

            //'Dim and Brightness change when lock the system' setting
            Evritra.Modern.Contracts.PowerProfile.YesNoType yno = (_powerAgent.GetScreenLockBrightnessChangeSetting())  
                ? Evritra.Modern.Contracts.PowerProfile.YesNoType.Yes : Evritra.Modern.Contracts.PowerProfile.YesNoType.No;
            resp.DbcOnLockEvent = yno;

            resp.PowerMeter = _uchargeAgent.GetPowerMeter();

            // The agent's collection is copied into an array for the contract field; ToArray
            // throws if the agent returns null.
            resp.AllPowerPlans = _powerAgent.GetAllPowerPlans().ToArray();
                        
            
            string s = Serializer.Serialize<AllPowerPlansResponse>(resp);

            return CreateContractResponse(s, PPContractConstants.Get.DataTypeAllPowerPlansResponse);
        }

        /// <summary>
        /// Get all Power Agenda
        /// </summary>
        /// <param name="request"></param>
        /// <param name="intermediateResponseFunction"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> GetPowerAgendas(ContractRequest request, Func<string, bool> intermediateResponseFunction, System.Threading.CancellationToken cancellationToken)
        {
            // Returns every agenda the agent lists, copied into an array. No request input is
            // read.
            AllPowerAgendaResponse resp = new AllPowerAgendaResponse(); ;
            resp.AllPowerAgendas = _agendaAgent.GetAgendaList().ToArray();
           
            string s = Serializer.Serialize<AllPowerAgendaResponse>(resp);

            return CreateContractResponse(s, PPContractConstants.Get.DataTypePowerAgendaResponse);
        }

        /// <summary>
        /// Get Power Agenda's Exception 
        /// </summary>
        /// <param name="request"></param>
        /// <param name="intermediateResponseFunction"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> GetPowerAgendaException(ContractRequest request, Func<string, bool> intermediateResponseFunction, System.Threading.CancellationToken cancellationToken)
        {
            PwrExceptResponse quResp = new PwrExceptResponse(); ;
            // The exception list is passed on exactly as the agent returns it, with no copying or
            // filtering here.
            quResp.Exceptions = _agendaAgent.GetAgendaExceptions();
            
            string s = Serializer.Serialize<PwrExceptResponse>(quResp);

            return CreateContractResponse(s, PPContractConstants.Get.DataTypePowerAgendaExceptionResponse);
        }

        /// <summary>
        /// Set the exception of Agenda
        /// </summary>
        /// <param name="request"></param>
        /// <param name="intermediateResponseFunction"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> SetPowerAgendaException(ContractRequest request, Func<string, bool> intermediateResponseFunction, System.Threading.CancellationToken cancellationToken)
        {
            // Hands the request's exception list to the agent, then answers with the list read
            // back through GetPowerAgendaException. The reply therefore reflects what the agent
            // holds afterwards rather than echoing the request.
            PwrExceptRequest wxReq = Serializer.Deserialize<PwrExceptRequest>(request.Command.Parameter);

            _agendaAgent.SetAgendaExceptions(wxReq.Exceptions);

            return GetPowerAgendaException(request, intermediateResponseFunction, cancellationToken);
        }

        /// <summary>
        /// The power plan task run check will base start on period will dependent on the registry changes.
        /// </summary>
        /// <param name="reaction"></param>
        /// <returns></returns>
        public Task<EventResponse> OnRegistryChangeEvent(EventReaction reaction)
        {   
            // Reacts only to changes under the scheduler key. The key path must match that string
            // exactly, since the ordinal comparison is case-sensitive. A null deserialization
            // result or any other key is ignored, and an empty event response is returned either
            // way.
            Logger.Log(Logger.LogSeverity.Informational, "DPMPlugIn Received RegistryChangeEvent");

            Modern.CoreTypes.Events.Registry.RegistryEventReaction evritraPowerRegistryTaskChangeReact = Serializer.Deserialize<Modern.CoreTypes.Events.Registry.RegistryEventReaction>(reaction.Parameter);

            if( (null != evritraPowerRegistryTaskChangeReact) &&
                (String.Equals(evritraPowerRegistryTaskChangeReact.KeyPath, "SOFTWARE\\Evritra\\DPMPlugin\\Scheduler", StringComparison.Ordinal)))
            {
                Logger.Log(Logger.LogSeverity.Informational, ("SOFTWARE\\Evritra\\DPMPlugin\\Scheduler" + evritraPowerRegistryTaskChangeReact.ValueName) + "is changed");
                // Only the changed value name, not the full key path, is handed to the agenda
                // agent.
                _agendaAgent.ExecuteAgenda(evritraPowerRegistryTaskChangeReact.ValueName);
            }

            //The event response is expected to be returned, but not handled.
            return CreateEventResponse();
        }

        /// <summary>
        /// Create an empty response 
        /// </summary>
        /// <returns></returns>
        public Task<EventResponse> CreateEventResponse()
        {
            // Produces an already completed task whose Data is an empty string, so the event
            // handlers return without any pending work.
            EventResponse resp = new EventResponse();
            resp.Data = string.Empty;

            return Task.FromResult(resp);
        }

        /// <summary>
        /// Management the session changes.
        /// </summary>
        /// <param name="reaction"></param>
        /// <returns></returns>
        public Task<EventResponse> OnSessionChange(EventReaction reaction)
        {
            // Brightness and disk timeout are adjusted only while the screen-lock dim setting is
            // on; with it off, the event parameter is not even deserialized.
            Logger.Log(Logger.LogSeverity.Informational, "DPMPlugIn Received Session Change Event.");
            
            // The setting is checked at each event. If it is switched off between a lock and the
            // following unlock, the unlock is skipped and the lowered brightness and timeout stay
            // in place.
            if (_powerAgent.GetScreenLockBrightnessChangeSetting()) // The setting ScreenLockBrightness is changed.
            {
                Logger.Log(Logger.LogSeverity.Informational, "ScreenLockBrightness Setting is Enabled.");
                
                SessionChangeEventReaction sessEventReact = Serializer.Deserialize<SessionChangeEventReaction>(reaction.Parameter);

                // To check the WTS_SESSION status, WTS_SESSION_LOCK / WTS_SESSION_UNLOCK
                // Values https://msdn.microsoft.com/en-us/library/windows/desktop/aa383842(v=vs.85).aspx
                // Microsoft reference https://msdn.microsoft.com/en-us/library/windows/desktop/ms682023(v=vs.85).aspx

                if( null != sessEventReact) {
                    Int32 WtsSessionValue = sessEventReact.WtsSessionValue;  
                    Logger.Log(Logger.LogSeverity.Informational, "Session Change event, value:" +WtsSessionValue.ToString());
                    switch (WtsSessionValue)
                    {
                        case 0x07:		// WTS_SESSION_LOCK		
                            SessionChangeToLock();
                            break;
                        case 0x08:		// WTS_SESSION_UNLOCK
                            SessionChangeToUnlock();
                            break;
                        default:    // others changes are not supported at this time.
                            break;
                    }
                }
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Informational, "ScreenLockBrightness Setting is Disabled.");
            }          

            Logger.Log(Logger.LogSeverity.Informational, "SessionChange return out and give the response.");
            //The event response is expected to be returned, but not handled.
            return CreateEventResponse();
        }
               
        /// <summary>
        /// Encapsulate the contract data to the service broker data.
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        protected Task<BrokerResponseTask> CreateContractResponse(String xml, String DataType)
        {
            // Wraps the serialized data and its data type label in a ContractResponse stamped with
            // the contract version. That goes into a broker task marked complete at 100 percent
            // and returned through Task.FromResult. No handler reports progress in stages: the
            // task is finished when it is returned.
            ContractResponse contractResponse = new ContractResponse();
            contractResponse.ContractVersion = PPContractConstants.Get.ContractVersion;
            contractResponse.Response = new ResponseData();
            contractResponse.Response.Data = xml;
            contractResponse.Response.DataType = DataType;
 
            BrokerResponseTask att = new BrokerResponseTask();
            att.IsComplete = true;
            att.PercentageComplete = 100;
            att.ContractResponse = contractResponse;
                                    
            return Task.FromResult(att);
        }

        /// <summary>
        /// Event SessionChange, WTS_SESSION_LOCK to lock the session.
        /// </summary>
        protected bool SessionChangeToLock()
        {
            // Save current brightness value to board info.
            // Save current HDD timeout value to board info.
            Microsoft.Win32.RegistryKey rKey = null;
            // Saves the current brightness and HDD timeout before lowering them, because
            // SessionChangeToUnlock reads these two values back; lowering first would save the
            // lowered values instead. A registry failure is only logged, and the screen is still
            // dimmed. The method returns true in every case.
            Exception exp = null;
            bool valRet = false;

            Int32 currBrightness = (Int32)_powerAgent.GetBrightness();
            UInt32 currHddTimeout = _powerAgent.GetHddTimeout();
            try
            {
                // CreateSubKey opens the key or creates it when absent. Both values are stored as
                // decimal strings and overwrite any left from an earlier lock.
                rKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Evritra\PWRMGRV");
                if (null != rKey)
                {
                    rKey.SetValue("ScreenLockBrightness", currBrightness.ToString());
                    rKey.SetValue("ScreenLockHDDTimeout", currHddTimeout.ToString());
                    rKey.Close();
                    Logger.Log(Logger.LogSeverity.Informational, "SessionChangeToLock, save the brightness:" + currBrightness.ToString() + ", HDD timeout:" + currHddTimeout.ToString() + "s.");
                }
            }
            catch (Exception excp)
            {
                exp = excp;
                Logger.Log(Logger.LogSeverity.Error, "Exception:" + exp.Message);
            }

            _powerAgent.SetBrightness(0);       // set brightness to 0
            _powerAgent.SetHddTimeout(15);      // HDD shut down after 15s

            Logger.Log(Logger.LogSeverity.Informational, "SessionChangeToLock, set the brightness:0, HDD timeout:15s");            
            
            valRet = true;
            return valRet;
        }

        /// <summary>
        /// WTS_SESSION_UNLOCK : to trigger unlock event, resume the brightness and hdd timeout.
        /// </summary>
        /// <returns></returns>
        protected bool SessionChangeToUnlock()
        {
            // Read back the value of HDD Timeout and Screen Lock HDD Timeout
            // Read back the value of Screen Brightness Level and Screen Unlock Brightness Level
            Microsoft.Win32.RegistryKey rKey = null;
            // Restores the saved values, falling back to the defaults in the two locals below. The
            // reads run in order inside one try, so a missing or non-numeric brightness also skips
            // the HDD read, and both defaults, 50 and 120, are applied. If brightness is read but
            // ScreenLockHDDTimeout is missing, GetValue returns null and ToString throws. The
            // saved brightness is then restored with the default 120-second timeout.
            Exception exp = null;
            String strBrightness = null;
            String strHddTimeout = null;
            bool valRet = true;

            Int32 gBrightness = 50;     // Restore back to 50% in case no previous brightness value.
            UInt32 gHddTimeout = 120;   // Restore back to 120s in case no previous timeout value.
            try
            {
                // OpenSubKey returns null when the key does not exist; then the defaults are
                // applied without any exception being logged.
                rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evritra\PWRMGRV");
                if (null != rKey)
                {
                    strBrightness = rKey.GetValue("ScreenLockBrightness").ToString();
                    gBrightness = Convert.ToInt32(strBrightness);

                    strHddTimeout = rKey.GetValue("ScreenLockHDDTimeout").ToString();
                    gHddTimeout = (UInt32)Convert.ToInt32(strHddTimeout);

                    // The saved values are not deleted after reading, so a later unlock with no
                    // new lock in between restores the same pair again.
                    rKey.Close();
                    Logger.Log(Logger.LogSeverity.Informational, "SessionChangeToUnlock, read the brightness:" + gBrightness.ToString() + ", HDD timeout:" + gHddTimeout.ToString() + "s.");
                }
            }
            catch (Exception excp) 
            {
                exp = excp;
                Logger.Log(Logger.LogSeverity.Error, "Exception:" + exp.Message);
            }
            
            // Restore screen brightness
            _powerAgent.SetBrightness(gBrightness);
            // Restore HDD timeout
            _powerAgent.SetHddTimeout(gHddTimeout);

            Logger.Log(Logger.LogSeverity.Informational, "SessionChangeToUnlock, restore the brightness:" + gBrightness.ToString() + ", HDD timeout:" + gHddTimeout.ToString() + "s.");

            // Returns true in every case, even when the registry read failed and the defaults were
            // used.
            return valRet;
        }
                
        /// <summary>
        /// Get the value of given key in the registry {HKLM\SOFTWARE\Evritra\PWRMGRV}.
        /// </summary>
        /// <param name="key">the name of key</param>
        /// <returns>the value of given key</returns>
        protected string GetRegistryData(String key)
        {
            // Reads from the machine-wide key, unlike the lock and unlock methods, which use the
            // current user's key. The result is an empty string when the key is absent. It is also
            // empty when the value is absent, since GetValue then returns null and the ToString
            // call throws into the catch, which logs it.
            Microsoft.Win32.RegistryKey rKey = null;
            String vRetVal = null;
            Exception exp = null;

            vRetVal = string.Empty;

            try
            {
                rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evritra\PWRMGRV");
                if (null != rKey)
                {
                    vRetVal = rKey.GetValue(key).ToString();
                }
            }
            catch (Exception excp)
            {
                exp = excp;
                Logger.Log(Logger.LogSeverity.Error, "Exception:" + exp.Message);
            }
            return vRetVal;
        }


        /// <summary>
        /// Set the value of the given key in the registry {HKLM\SOFTWARE\Evritra\PWRMGRV}.
        /// </summary>
        /// <param name="key">the key</param>
        /// <param name="val">the value of key</param>
        /// <returns>bool: true if successed, otherwise failed.</returns>
        protected bool SetRegistryData(String key, String val)
        {
           // CreateSubKey on the machine-wide key opens or creates it. The method returns true
           // only when SetValue completes; any exception, such as denied access, is logged and
           // gives false.
           Microsoft.Win32.RegistryKey rKey = null;
           Exception exp = null;
           bool valret = false;

            try
            {
                rKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Evritra\PWRMGRV");
                if (null != rKey)
                {
                    rKey.SetValue(key, val);
                    valret = true;
                }
            }
            catch (Exception excp)
            {
                exp = excp;
                Logger.Log(Logger.LogSeverity.Error, "Exception:" + exp.Message);
            }
            return valret;
        }

        #region IDisposable Support

        /// <summary>
        /// Follows the standard dispose pattern. ReleaseResources runs only when called with true
        /// from Dispose, and SuppressFinalize tells the runtime that no finalizer call is needed
        /// for this object.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                ReleaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
