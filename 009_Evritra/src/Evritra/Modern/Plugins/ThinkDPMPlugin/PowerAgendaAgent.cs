/*
 * Manages scheduled power agendas, each keyed by its ID, that switch the active power plan or set
 * the brightness. Add, delete and modify keep two stores in step: the task schedule handled by
 * XmlScheduleTasks, and the agenda dictionary that PowerAgendaTaskSerializer loads. Each call
 * reloads that dictionary and saves it back whole. ExecuteAgenda applies an agenda and later
 * undoes it, keeping the value to restore in the registry between the two runs. It skips the
 * agenda while any program named in the exception list is running. One lazily created instance is
 * shared through getInstance.
 */
using Evritra.Modern.Contracts.PowerProfile;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Evritra.Modern.Plugins.ThinkDPMPlugin
{
	public class PowerAgendaAgent : IDisposable
	{
		/// <summary>
		/// Lock object for getInstance, created by the static constructor before any call can use
		/// it.
		/// </summary>
		private static object _obj;

		private static PowerAgendaAgent _instance;

		static PowerAgendaAgent()
		{
			PowerAgendaAgent._obj = new object();
		}

		/// <summary>
		/// Private, so getInstance is the only way to obtain an instance.
		/// </summary>
		private PowerAgendaAgent()
		{
		}

		/// <summary>
		/// Creates the task schedule first, then adds the agenda under its ID unless that ID is
		/// already stored. In that case it logs an error and the stored entry stays as it was. The
		/// dictionary is saved back either way.
		/// </summary>
		public void AddAgenda(PowerAgenda agenda)
		{
			(new XmlScheduleTasks()).CreateAgendaSchedule(agenda);
			Dictionary<string, PowerAgenda> agendaDict = PowerAgendaTaskSerializer.GetAgendaDict();
			if (!agendaDict.ContainsKey(agenda.ID))
			{
				// The stored object is the caller's own instance, so the caller also sees
				// Operation as null afterwards.
				agenda.Operation = null;
				agendaDict.Add(agenda.ID, agenda);
			}
			else
			{
				Logger.Log(Logger.LogSeverity.Error, "The task id has been used, can't add this agenda");
			}
			PowerAgendaTaskSerializer.SaveBack(agendaDict);
		}

		private void ReleaseManagedResources()
		{
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.ReleaseManagedResources();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Removes the schedule, then drops the entry with that ID if there is one. An unknown ID
		/// leaves the dictionary unchanged, but it is still written back.
		/// </summary>
		public void DeleteAgenda(PowerAgenda agenda)
		{
			Dictionary<string, PowerAgenda> agendaDict;
			PowerAgenda powerAgenda = null;
			(new XmlScheduleTasks()).DeleteAgendaSchedule(agenda);
			agendaDict = PowerAgendaTaskSerializer.GetAgendaDict();
			if (agendaDict.ContainsKey(agenda.ID))
			{
				powerAgenda = new PowerAgenda();
				agendaDict.TryGetValue(agenda.ID, out powerAgenda);
				agendaDict.Remove(agenda.ID);
			}
			PowerAgendaTaskSerializer.SaveBack(agendaDict);
		}

		/// <summary>
		/// Captures the current state that the action would overwrite. A plan switch gives the
		/// active plan's name, a brightness change gives the current level as a decimal string, and
		/// any other action gives an empty string.
		/// </summary>
		private unsafe string GetPowerAgendaTaskRestoreParam(PowerAgendaActionType actionType)
		{
			string str = string.Empty;
			if (actionType == PowerAgendaActionType.SwitchToPowerPlan)
			{
				str = PowerPlanAgent.getInstance().GetActivePowerPlanName();
			}
			else if (actionType == PowerAgendaActionType.SetToBrightnessLevel)
			{
				str = Convert.ToString(PowerPlanAgent.getInstance().GetCurrentBrightnessLevel());
			}
			return str;
		}

		/// <summary>
		/// Returns the value's text under the Scheduler key, or an empty string when the key is
		/// missing. A missing value makes GetValue return null; the exception from ToString is then
		/// logged, and the result is again an empty string.
		/// </summary>
		private string GetRegistryData(string key)
		{
			RegistryKey registryKey = null;
			string str = null;
			registryKey = null;
			Exception exception = null;
			str = string.Empty;
			try
			{
				registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Evritra\\DPMPlugin\\Scheduler");
				if (registryKey != null)
				{
					str = registryKey.GetValue(key).ToString();
				}
			}
			catch (Exception exception1)
			{
				exception = exception1;
				Logger.Log(Logger.LogSeverity.Error, string.Concat("Exception:", exception.Message));
			}
			return str;
		}

		/// <summary>
		/// Creates the single instance lazily under the lock, so concurrent first calls share one
		/// object.
		/// </summary>
		public static PowerAgendaAgent getInstance()
		{
			Monitor.Enter(PowerAgendaAgent._obj);
			if (PowerAgendaAgent._instance == null)
			{
				PowerAgendaAgent._instance = new PowerAgendaAgent();
			}
			Monitor.Exit(PowerAgendaAgent._obj);
			return PowerAgendaAgent._instance;
		}

		/// <summary>
		/// Runs the agenda whose value (its ID) changed under HKLM\SOFTWARE\Evritra\DPMPlugin\Scheduler, unless it is
		/// disabled or a program of the exception list runs. "End" restores what the agenda's start replaced; any other
		/// value starts it: it keeps the state to restore (value "ID_Restore") and applies its Param.
		/// </summary>
		public void ExecuteAgenda(string valueName)
		{
			PowerAgenda agenda;
			if (valueName == null || !PowerAgendaTaskSerializer.GetAgendaDict().TryGetValue(valueName, out agenda))
			{
				return;
			}
			if (agenda.Enabled == PowerAgendaStatusType.Disabled || !agenda.AgendaAction.HasValue || this.IsExceptionExist())
			{
				Logger.Log(Logger.LogSeverity.Informational, string.Concat("Power agenda ", valueName, " is not run"));
				return;
			}
			PowerAgendaActionType action = agenda.AgendaAction.Value;
			string param = agenda.Param;
			// Example: take a brightness agenda with Param "40" while the brightness is 70. On
			// start, "70" is written to ID_Restore and 40 is set; when the value later reads
			// "End", "70" is read back and set. The restore value must be captured before the new
			// setting is applied, or it would hold the agenda's own value.
			if (this.GetRegistryData(valueName) == "End")
			{
				param = this.GetRegistryData(string.Concat(valueName, "_Restore"));
			}
			else
			{
				this.SetRegistryData(string.Concat(valueName, "_Restore"), this.GetPowerAgendaTaskRestoreParam(action));
			}
			// Nothing is applied when the restore value is empty, as when "End" comes with no
			// earlier start, or when Param is empty. Action types other than the two below also
			// apply nothing.
			if (string.IsNullOrEmpty(param))
			{
				return;
			}
			if (action == PowerAgendaActionType.SwitchToPowerPlan)
			{
				PowerPlanAgent.getInstance().SetActivePowerPlan(param);
			}
			else if (action == PowerAgendaActionType.SetToBrightnessLevel)
			{
				// The parameter must be an integer string, since Convert.ToInt32 throws otherwise
				// and nothing here catches it.
				PowerPlanAgent.getInstance().SetBrightness(Convert.ToInt32(param));
			}
		}

		/// <summary>
		/// Returns every stored agenda except those whose action is ResumeToDefault. Agendas with
		/// no action are kept, and a missing task list gives an empty list.
		/// </summary>
		public List<PowerAgenda> GetAgendaList()
		{
			PowerAgendaActionType? agendaAction;
			PowerAgendaTaskList powerAgendaTaskList = PowerAgendaTaskSerializer.DeSerializer();
			List<PowerAgenda> powerAgendas = new List<PowerAgenda>();
			PowerAgenda[] taskList = powerAgendaTaskList?.TaskList ?? new PowerAgenda[0];
			for (int i = 0; i < (int)taskList.Length; i++)
			{
				PowerAgenda powerAgenda = taskList[i];
				agendaAction = powerAgenda.AgendaAction;
				if ((!agendaAction.HasValue ? true : agendaAction.GetValueOrDefault() != PowerAgendaActionType.ResumeToDefault))
				{
					powerAgendas.Add(powerAgenda);
				}
			}
			return powerAgendas;
		}

		public PowerAgendaException GetAgendaExceptions()
		{
			return PowerAgendaExceptionSerializer.DeSerializer();
		}

		/// <summary>
		/// Returns true when any exception entry, with ".exe" removed, equals a running process
		/// name ignoring case. For example, "notepad.exe" becomes "notepad" and matches a process
		/// named "Notepad". A missing or empty list gives false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsExceptionExist()
		{
			int i;
			PowerAgendaException powerAgendaException = PowerAgendaExceptionSerializer.DeSerializer();
			bool flag = false;
			if (powerAgendaException != null)
			{
				if ((powerAgendaException.ExceptionList == null ? false : powerAgendaException.ExceptionList.Length > 0))
				{
					string[] exceptionList = powerAgendaException.ExceptionList;
					for (i = 0; i < (int)exceptionList.Length; i++)
					{
						string str = exceptionList[i];
						str = str.Replace(".exe", "");
						// The process list is fetched again for each entry. The break ends the
						// scan for this entry only; later entries are still checked, but the
						// result stays true.
						Process[] processes = Process.GetProcesses();
						for (int j = 0; j < (int)processes.Length; j++)
						{
							Process process = processes[j];
							if (str.ToUpper() == process.ProcessName.ToUpper())
							{
								Logger.Log(Logger.LogSeverity.Verbose, string.Concat(string.Concat("Found process", process.ProcessName), " in Exception list existed"));
								flag = true;
								break;
							}
						}
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// Updates the stored agenda with every field of the argument that is not null and keeps
		/// the stored values for the rest, so a caller can send only the changes. The old schedule
		/// is deleted using the stored values before they are overwritten, and a new one is created
		/// from the merged agenda. An unknown ID changes nothing, but the dictionary is still
		/// rewritten.
		/// </summary>
		public void ModifyAgenda(PowerAgenda agenda)
		{
			PowerAgenda powerAgenda = null;
			Dictionary<string, PowerAgenda> agendaDict = PowerAgendaTaskSerializer.GetAgendaDict();
			if (agendaDict.ContainsKey(agenda.ID))
			{
				powerAgenda = new PowerAgenda();
				agendaDict.TryGetValue(agenda.ID, out powerAgenda);
				XmlScheduleTasks xmlScheduleTask = new XmlScheduleTasks();
				xmlScheduleTask.DeleteAgendaSchedule(powerAgenda);
				if (agenda.Name != null)
				{
					powerAgenda.Name = agenda.Name;
				}
				if (agenda.AgendaAction.HasValue)
				{
					PowerAgendaActionType? agendaAction = agenda.AgendaAction;
					powerAgenda.AgendaAction = agendaAction;
				}
				if (agenda.Enabled.HasValue)
				{
					PowerAgendaStatusType? enabled = agenda.Enabled;
					powerAgenda.Enabled = enabled;
				}
				if (agenda.Frequency.HasValue)
				{
					PowerAgendaFrequencyType? frequency = agenda.Frequency;
					powerAgenda.Frequency = frequency;
				}
				if (agenda.SmartShutDown.HasValue)
				{
					PowerAgendaSmartShutDownType? smartShutDown = agenda.SmartShutDown;
					powerAgenda.SmartShutDown = smartShutDown;
				}
				if (agenda.DaysOfWeek != null)
				{
					powerAgenda.DaysOfWeek = agenda.DaysOfWeek;
				}
				if (agenda.StartTime != null)
				{
					powerAgenda.StartTime = agenda.StartTime;
				}
				if (agenda.EndTime != null)
				{
					powerAgenda.EndTime = agenda.EndTime;
				}
				if (agenda.Param != null)
				{
					powerAgenda.Param = agenda.Param;
				}
				xmlScheduleTask.CreateAgendaSchedule(powerAgenda);
			}
			PowerAgendaTaskSerializer.SaveBack(agendaDict);
		}

		public void SetAgendaExceptions(PowerAgendaException exceptionList)
		{
			PowerAgendaExceptionSerializer.Serializer(exceptionList);
		}

		/// <summary>
		/// CreateSubKey opens the Scheduler key, or creates it if it is absent. Returns true once
		/// the value is written, and false after a logged exception.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool SetRegistryData(string key, string val)
		{
			RegistryKey registryKey = null;
			Exception exception = null;
			bool flag = false;
			try
			{
				registryKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Evritra\\DPMPlugin\\Scheduler");
				if (registryKey != null)
				{
					registryKey.SetValue(key, val);
					flag = true;
				}
			}
			catch (Exception exception1)
			{
				exception = exception1;
				Logger.Log(Logger.LogSeverity.Error, string.Concat("Exception:", exception.Message));
			}
			return flag;
		}
	}
}
