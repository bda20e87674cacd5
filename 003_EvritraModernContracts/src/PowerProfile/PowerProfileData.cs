using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    public enum YesNoType { Yes, No }

    public enum USBChargingModeStatusType { Enable, Disable }

    /// <summary>The power button's action, as the index Windows keeps for it.</summary>
    public enum PowerButtonActionType { DoNothing = 0, Sleep = 1, Hibernate = 2, ShutDown = 3 }

    /// <summary>Top processor speed of a power plan.</summary>
    public enum CpuSpeedType { Maximum = 0, High = 1, Medium = 2, Low = 3 }

    public enum PowerPlanActionType
    {
        NewPowerPlan,
        ModifyPowerPlan,
        RestorePowerPlan,
        DeletePowerPlan,
        ImportPowerPlan,
        ExportPowerPlan,
        SettingPowerButtonAction,
        ComputePowerPerformance,
    }

    /// <summary>A power profile request; without PowerPlanAction, Set-PowerPlan saves the timeouts and the active plan.
    /// Timeouts are in minutes, BrightNess in percent.</summary>
    [XmlRoot("PowerProfileRequest", Namespace = null)]
    public sealed class PowerProfileRequest
    {
        public USBChargingModeStatusType? USBChargingModeStatus { get; set; }
        public USBChargingModeStatusType? USBRapidChargingModeStatus { get; set; }
        public PowerPlanActionType? PowerPlanAction { get; set; }
        public string PowerPlanName { get; set; }
        public string NewPowerPlanName { get; set; }
        public string ActivePowerPlanName { get; set; }
        public string FilePath { get; set; }
        public CpuSpeedType? CpuSpeed { get; set; }
        public string BrightNess { get; set; }
        public string HDDTimeoutMinutesAC { get; set; }
        public string HiberTimeoutMinutesAC { get; set; }
        public string SuspendTimeoutMinutesAC { get; set; }
        public string VideoTimeoutMinutesAC { get; set; }
        public PowerButtonActionType? PowerButtonAction { get; set; }
        public YesNoType? PasswordOnStandby { get; set; }
        public YesNoType? DbcOnLockEvent { get; set; }
    }

    [XmlRoot("PowerProfileResponse", Namespace = null)]
    public sealed class PowerProfileResponse
    {
        public USBChargingModeStatusType? USBChargingModeStatus { get; set; }
        public USBChargingModeStatusType? USBRapidChargingModeStatus { get; set; }
        public string ActivePowerPlanName { get; set; }
        public string HDDTimeoutMinutesAC { get; set; }
        public string HiberTimeoutMinutesAC { get; set; }
        public string SuspendTimeoutMinutesAC { get; set; }
        public string VideoTimeoutMinutesAC { get; set; }
        public YesNoType? DbcOnLockEvent { get; set; }
        public PowerButtonActionType? PowerButtonAction { get; set; }
        public YesNoType? PasswordOnStandby { get; set; }
        public YesNoType? PowerMeter { get; set; }
        public string Performance { get; set; }
        public string Temperature { get; set; }
        public string PowerUsage { get; set; }
    }

    [XmlRoot("AllPowerPlansResponse", Namespace = null)]
    public sealed class AllPowerPlansResponse
    {
        public string ActivePowerPlan { get; set; }
        public PowerButtonActionType PowerButtonAction { get; set; }
        public YesNoType PasswordOnStandby { get; set; }
        public YesNoType DbcOnLockEvent { get; set; }
        public YesNoType PowerMeter { get; set; }
        [XmlArray("AllPowerPlans")]
        [XmlArrayItem("PowerPlan")]
        public PowerPlan[] AllPowerPlans { get; set; }
    }

    /// <summary>One power plan's AC settings: timeouts in minutes, CpuSpeed_AC a CpuSpeedType, Bright_AC in percent.</summary>
    public sealed class PowerPlan
    {
        public string Name { get; set; }
        public uint? SuspendTimeout_AC { get; set; }
        public uint? HiberTimeout_AC { get; set; }
        public uint? HDDTimeout_AC { get; set; }
        public uint? VideoTimeout_AC { get; set; }
        public uint? CpuSpeed_AC { get; set; }
        public uint? Bright_AC { get; set; }
    }

    /// <summary>A power plan file (import and export).</summary>
    [XmlRoot("PowerPlanInfo", Namespace = null)]
    public sealed class PowerPlanInfo
    {
        [XmlAttribute("version")]
        public string Version { get; set; }

        [XmlElement("PowerPlan")]
        public List<PowerPlan> PowerPlanList { get; set; } = new List<PowerPlan>();
    }
}
