/*
 * Entry point of the ThinkDPM plug-in. The constructor first turns on file logging, then builds
 * one RequestResponder and one CommandMapper. It binds the PowerProfile contract commands
 * (capability, USB charging mode, power plans, power agendas and their exceptions) and two event
 * monitors to the responder's methods. App requests and events are then handed to a
 * PluginEntryWrapper that was built with that same mapper; HandleEvent also logs the raw event and
 * its result. All registration happens in the constructor, so it must finish before any request or
 * event is handled.
 */
using System;
using System.Runtime.InteropServices;
using Evritra.Modern.Contracts.PowerProfile;
using Evritra.Modern.CoreTypes.Events.Registry;
using Evritra.Modern.CoreTypes.Events.WindowMessage;
using Evritra.Modern.ImController.ImClient.Plugin;
using Evritra.Modern.Utilities.Services.Logging;
using System.Threading;


namespace Evritra.Modern.Plugins.ThinkDPMPlugin
{
	public class PluginEntry : IPlugin, IDisposable
	{
		/// <summary>
		/// Every registered command and event delegate is bound to this one instance, so any state
		/// it keeps is shared by all of them.
		/// </summary>
		private RequestResponder _requestResponder;

		private CommandMapper _commandMapper;

		/// <summary>
		/// Built around the same CommandMapper object as _commandMapper, so the handlers registered
		/// later in the constructor can be reached through it.
		/// </summary>
		private PluginEntryWrapper _pluginEntryWrapper;

		public PluginEntry()
		{

			// Logging is enabled and set up before the responder and mapper are created, so
			// anything logged while they are built uses this configuration.
			Utilities.Services.Logging.Logger.IsLoggingEnabled = true;
			var loggerConfigurationSetting = new Utilities.Services.Logging.Logger.Configuration();
			{
				loggerConfigurationSetting.IsEnabled = true;
				loggerConfigurationSetting.LogIdentifier = "Plugins.ThinkDPMPlugin";
				loggerConfigurationSetting.FileNameEnding = ".log";
				loggerConfigurationSetting.FileSizeRollOverKb = 1024;
			}
			Utilities.Services.Logging.Logger.Setup(loggerConfigurationSetting);

			
			this._requestResponder = new RequestResponder();
			CommandMapper mapper = new CommandMapper();
			this._commandMapper = mapper;
			// The wrapper gets the mapper before any handler is registered; this works because it
			// is given a reference to the same mapper that the calls below fill in.
			this._pluginEntryWrapper = new PluginEntryWrapper(mapper);
			// Each PowerProfile command name maps to one responder method; the Get and Set pairs
			// share the contract name and differ only by command name.
			this._commandMapper.RegisterRequestCommandHandler(Modern.Contracts.PowerProfile.ContractConstants.Get.ContractName, Modern.Contracts.PowerProfile.ContractConstants.Get.CommandNameGetCapability, this._requestResponder.GetCapability);
			this._commandMapper.RegisterRequestCommandHandler(Modern.Contracts.PowerProfile.ContractConstants.Get.ContractName, Modern.Contracts.PowerProfile.ContractConstants.Get.CommandNameGetUSBChargingMode, this._requestResponder.GetUSBChargeMode);
			this._commandMapper.RegisterRequestCommandHandler(Modern.Contracts.PowerProfile.ContractConstants.Get.ContractName, Modern.Contracts.PowerProfile.ContractConstants.Get.CommandNameSetUSBChargingMode, this._requestResponder.SetUSBChargeMode);
			this._commandMapper.RegisterRequestCommandHandler(Modern.Contracts.PowerProfile.ContractConstants.Get.ContractName, Modern.Contracts.PowerProfile.ContractConstants.Get.CommandNameGetPowerPlan, this._requestResponder.GetPowerPlan);
			this._commandMapper.RegisterRequestCommandHandler(Modern.Contracts.PowerProfile.ContractConstants.Get.ContractName, Modern.Contracts.PowerProfile.ContractConstants.Get.CommandNameSetPowerPlan, this._requestResponder.SetPowerPlan);
			this._commandMapper.RegisterRequestCommandHandler(Modern.Contracts.PowerProfile.ContractConstants.Get.ContractName, Modern.Contracts.PowerProfile.ContractConstants.Get.CommandNameGetAllPowerPlans, this._requestResponder.GetAllPowerPlans);

			this._commandMapper.RegisterRequestCommandHandler(Modern.Contracts.PowerProfile.ContractConstants.Get.ContractName, Modern.Contracts.PowerProfile.ContractConstants.Get.CommandNameGetPowerAgenda, this._requestResponder.GetPowerAgendas);
			this._commandMapper.RegisterRequestCommandHandler(Modern.Contracts.PowerProfile.ContractConstants.Get.ContractName, Modern.Contracts.PowerProfile.ContractConstants.Get.CommandNameSetPowerAgenda, this._requestResponder.SetPowerAgendas);

			this._commandMapper.RegisterRequestCommandHandler(Modern.Contracts.PowerProfile.ContractConstants.Get.ContractName, Modern.Contracts.PowerProfile.ContractConstants.Get.CommandNameGetPowerAgendaException, this._requestResponder.GetPowerAgendaException);
			this._commandMapper.RegisterRequestCommandHandler(Modern.Contracts.PowerProfile.ContractConstants.Get.ContractName, Modern.Contracts.PowerProfile.ContractConstants.Get.CommandNameSetPowerAgendaException, this._requestResponder.SetPowerAgendaException);

			// Besides requests, two event sources are wired up: registry-change triggers and
			// session-change window messages, each matched by monitor name and trigger name.
			this._commandMapper.RegisterEventHandler(RegistryEventConstants.Get.RegistryEventMonitorName, RegistryEventConstants.Get.RegistryEventTriggerName, this._requestResponder.OnRegistryChangeEvent);
			this._commandMapper.RegisterEventHandler(WindowMessageEventConstants.Get.WindowMessageEventMonitorName, WindowMessageEventConstants.Get.WindowMessageSessionTriggerName, this._requestResponder.OnSessionChange);
		}
		
		/// <summary>
		/// Logs the raw event text, delegates to the wrapper, then logs the result and returns it
		/// unchanged; the values array is rebuilt so the second log call holds the result.
		/// </summary>
		public virtual string HandleEvent(string eventReaction)
		{
			object[] values = new object[1];
			values[0] = eventReaction;
			Evritra.Modern.Utilities.Services.Logging.Logger.Log(Utilities.Services.Logging.Logger.LogSeverity.Information, "HandleEvent received event with parameter:\n{0}", values);
			string result = this._pluginEntryWrapper.HandleEvent(eventReaction);
			values = new object[1];
			values[0] = result;
			Evritra.Modern.Utilities.Services.Logging.Logger.Log(Utilities.Services.Logging.Logger.LogSeverity.Information, "HandleEvent return value::\n{0}", values);
			return result;
		}

		/// <summary>
		/// A plain pass-through: the response callback and cancel handle go to the wrapper
		/// unchanged, and nothing is logged here.
		/// </summary>
		public virtual string HandleAppRequest(string contractRequestXml, Func<string, bool> responseFunction, WaitHandle cancelEvent)
		{
			return this._pluginEntryWrapper.HandleAppRequest(contractRequestXml, responseFunction, cancelEvent);
		}

		/// <summary>
		/// Empty, so disposal releases nothing; the bool parameter is marshaled as a one-byte
		/// value.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
		{
		}

		/// <summary>
		/// Follows the dispose pattern; this class declares no finalizer of its own for
		/// SuppressFinalize to skip.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
