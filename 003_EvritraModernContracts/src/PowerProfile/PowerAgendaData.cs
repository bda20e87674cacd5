using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    public enum PowerAgendaActionType { SwitchToPowerPlan, SetToBrightnessLevel, ResumeToDefault }

    public enum PowerAgendaStatusType { Enabled, Disabled }

    public enum PowerAgendaFrequencyType { Once, Daily, Weekly }

    public enum PowerAgendaSmartShutDownType { Enabled, Disabled }

    /// <summary>What Set-PowerAgenda does with an agenda.</summary>
    public enum PowerAgendaOperationType { Add, Modify, Delete }

    /// <summary>A scheduled power action. StartTime and EndTime are date-times (yyyy-MM-ddTHH:mm:ss), DaysOfWeek a list
    /// of day names for a weekly agenda; Param is the plan name or the brightness level the action sets.</summary>
    public sealed class PowerAgenda
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public PowerAgendaOperationType? Operation { get; set; }
        public PowerAgendaActionType? AgendaAction { get; set; }
        public PowerAgendaStatusType? Enabled { get; set; }
        public PowerAgendaFrequencyType? Frequency { get; set; }
        public PowerAgendaSmartShutDownType? SmartShutDown { get; set; }
        public string DaysOfWeek { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Param { get; set; }
    }

    /// <summary>The Set-PowerAgenda request, and the stored agendas.</summary>
    [XmlRoot("PowerAgendaTaskList", Namespace = null)]
    public sealed class PowerAgendaTaskList
    {
        [XmlArrayItem("PowerAgenda")]
        public PowerAgenda[] TaskList { get; set; }
    }

    [XmlRoot("AllPowerAgendaResponse", Namespace = null)]
    public sealed class AllPowerAgendaResponse
    {
        [XmlArrayItem("PowerAgenda")]
        public PowerAgenda[] AllPowerAgendas { get; set; }
    }

    [XmlRoot("RunningAgendaTaskCollection", Namespace = null)]
    public sealed class RunningAgendaTaskCollection
    {
        [XmlArrayItem("PowerAgenda")]
        public PowerAgenda[] RunningTasks { get; set; }
    }

    /// <summary>The programs (process names) whose running stops an agenda.</summary>
    [XmlRoot("PowerAgendaException", Namespace = null)]
    public sealed class PowerAgendaException
    {
        [XmlArrayItem("Program")]
        public string[] ExceptionList { get; set; }
    }

    [XmlRoot("PowerAgendaExceptionRequest", Namespace = null)]
    public sealed class PowerAgendaExceptionRequest
    {
        public PowerAgendaException Exceptions { get; set; }
    }

    [XmlRoot("PowerAgendaExceptionResponse", Namespace = null)]
    public sealed class PowerAgendaExceptionResponse
    {
        public PowerAgendaException Exceptions { get; set; }
    }
}
