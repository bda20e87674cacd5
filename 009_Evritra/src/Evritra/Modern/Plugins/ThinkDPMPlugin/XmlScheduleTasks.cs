using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Evritra.Modern.Contracts.PowerProfile;
using TaskScheduler;

namespace Evritra.Modern.Plugins.ThinkDPMPlugin
{
	/// <summary>
	/// An agenda's schedule in the Windows Task Scheduler, as task XML under \DPMPlugin: at the agenda's start time
	/// (and end time) the task sets the agenda's value under HKLM\SOFTWARE\Evritra\DPMPlugin\Scheduler to "Start"
	/// ("End"); the host reports that change as a registry event, which runs PowerAgendaAgent.ExecuteAgenda.
	/// </summary>
	public class XmlScheduleTasks
	{
		private static readonly XNamespace Task = "http://schemas.microsoft.com/windows/2004/02/mit/task";

		public void CreateAgendaSchedule(PowerAgenda agenda)
		{
			ITaskFolder folder = RootFolder();
			folder.RegisterTask(TaskName(agenda, "Start"), TaskXml(agenda, agenda.StartTime, "Start"), (int)_TASK_CREATION.TASK_CREATE_OR_UPDATE, null, null, _TASK_LOGON_TYPE.TASK_LOGON_SERVICE_ACCOUNT, null);
			if (!string.IsNullOrEmpty(agenda.EndTime))
			{
				folder.RegisterTask(TaskName(agenda, "End"), TaskXml(agenda, agenda.EndTime, "End"), (int)_TASK_CREATION.TASK_CREATE_OR_UPDATE, null, null, _TASK_LOGON_TYPE.TASK_LOGON_SERVICE_ACCOUNT, null);
			}
		}

		public void DeleteAgendaSchedule(PowerAgenda agenda)
		{
			ITaskFolder folder = RootFolder();
			foreach (string phase in new[] { "Start", "End" })
			{
				try
				{
					folder.DeleteTask(TaskName(agenda, phase), 0);
				}
				catch (FileNotFoundException)
				{
				}
			}
		}

		private static ITaskFolder RootFolder()
		{
			TaskSchedulerClass service = new TaskSchedulerClass();
			service.Connect(null, null, null, null);
			return service.GetFolder(@"\");
		}

		private static string TaskName(PowerAgenda agenda, string phase)
		{
			return @"DPMPlugin\" + agenda.ID + "_" + phase;
		}

		private static string TaskXml(PowerAgenda agenda, string time, string phase)
		{
			XElement start = new XElement(Task + "StartBoundary", time);
			XElement trigger;
			if (agenda.Frequency == PowerAgendaFrequencyType.Daily)
			{
				trigger = new XElement(Task + "CalendarTrigger", start, new XElement(Task + "ScheduleByDay", new XElement(Task + "DaysInterval", 1)));
			}
			else if (agenda.Frequency == PowerAgendaFrequencyType.Weekly)
			{
				var days = (agenda.DaysOfWeek ?? string.Empty).Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(day => new XElement(Task + day));
				trigger = new XElement(Task + "CalendarTrigger", start, new XElement(Task + "ScheduleByWeek", new XElement(Task + "DaysOfWeek", days), new XElement(Task + "WeeksInterval", 1)));
			}
			else
			{
				trigger = new XElement(Task + "TimeTrigger", start);
			}
			return new XElement(Task + "Task", new XAttribute("version", "1.2"),
				new XElement(Task + "RegistrationInfo", new XElement(Task + "Description", agenda.Name)),
				new XElement(Task + "Triggers", trigger),
				new XElement(Task + "Settings",
					new XElement(Task + "Enabled", agenda.Enabled == PowerAgendaStatusType.Disabled ? "false" : "true"),
					new XElement(Task + "StartWhenAvailable", "true")),
				new XElement(Task + "Actions", new XElement(Task + "Exec",
					new XElement(Task + "Command", "reg.exe"),
					new XElement(Task + "Arguments", string.Format("add HKLM\\SOFTWARE\\Evritra\\DPMPlugin\\Scheduler /v \"{0}\" /d {1} /f", agenda.ID, phase))))).ToString();
		}
	}
}
