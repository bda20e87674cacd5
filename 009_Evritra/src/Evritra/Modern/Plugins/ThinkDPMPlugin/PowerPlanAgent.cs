using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Evritra.Modern.Contracts.PowerProfile;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Win32;

namespace Evritra.Modern.Plugins.ThinkDPMPlugin
{
	/// <summary>AC timeouts of a power plan, in minutes.</summary>
	public struct PowerTimeoutSettings
	{
		public uint iHddTimeoutMinutesAC;
		public uint iHiberTimeoutMinutesAC;
		public uint iSuspendTimeoutMinutesAC;
		public uint iVideoTimeoutMinutesAC;
	}

	public class NewPowerPlanSettings
	{
		public string strPlanName;
		public string strNewPlanName;
		public CpuSpeedType cpuSpeed;
		public uint iBrightness;
		public PowerTimeoutSettings powerSettings;
	}

	/// <summary>Relative figures (0-100) of a plan's performance, heat and power use.</summary>
	public struct PowerUsageStruct
	{
		public int iPerformance;
		public int iTemperature;
		public int iPowerUsage;
	}

	/// <summary>
	/// The Windows power schemes (powrprof.dll): the active plan, its AC settings, the plans' names, brightness,
	/// the power button and the password on resume. Settings written to the active plan are applied by setting it active again.
	/// </summary>
	public class PowerPlanAgent
	{
		private static readonly object _obj = new object();
		private static PowerPlanAgent _instance;

		private static readonly Guid SUB_NONE = new Guid("fea3413e-7e05-4911-9a71-700331f1c294");
		private static readonly Guid LOCK_CONSOLE_ON_WAKE = new Guid("0e796bdb-100d-47d6-a2d5-f7d2daa51f51");
		private static readonly Guid SUB_DISK = new Guid("0012ee47-9041-4b5d-9b77-535fba8b1442");
		private static readonly Guid DISK_TIMEOUT = new Guid("6738e2c4-e8a5-4a42-b16a-e040e769756e");
		private static readonly Guid SUB_SLEEP = new Guid("238c9fa8-0aad-41ed-83f4-97be242c8f20");
		private static readonly Guid STANDBY_TIMEOUT = new Guid("29f6c1db-86da-48c5-9fdb-f2b67b1f44da");
		private static readonly Guid HIBERNATE_TIMEOUT = new Guid("9d7815a6-7ee4-497e-8888-515a05f02364");
		private static readonly Guid SUB_VIDEO = new Guid("7516b95f-f776-4464-8c53-06167f40cc99");
		private static readonly Guid VIDEO_TIMEOUT = new Guid("3c0bc021-c8a8-4e07-a973-6b14cbcb2b7e");
		private static readonly Guid VIDEO_BRIGHTNESS = new Guid("aded5e82-b909-4619-9949-f5d71dac0bcb");
		private static readonly Guid SUB_PROCESSOR = new Guid("54533251-82be-4824-96c1-47b60b740d00");
		private static readonly Guid PROCESSOR_MAXIMUM = new Guid("bc5038f7-23e0-4960-96da-33abaf5935ec");
		private static readonly Guid SUB_BUTTONS = new Guid("4f971e89-eebd-4455-a8de-9e59040e7347");
		private static readonly Guid POWER_BUTTON_ACTION = new Guid("7648efa3-dd9c-4e3e-b566-50f929386280");
		private static readonly uint[] CpuPercent = { 100, 80, 60, 40 };

		[DllImport("powrprof.dll")]
		private static extern uint PowerGetActiveScheme(IntPtr rootKey, out IntPtr activeScheme);
		[DllImport("powrprof.dll")]
		private static extern uint PowerSetActiveScheme(IntPtr rootKey, ref Guid scheme);
		[DllImport("powrprof.dll")]
		private static extern uint PowerEnumerate(IntPtr rootKey, IntPtr scheme, IntPtr subGroup, uint accessFlags, uint index, ref Guid buffer, ref uint bufferSize);
		[DllImport("powrprof.dll")]
		private static extern uint PowerReadFriendlyName(IntPtr rootKey, ref Guid scheme, IntPtr subGroup, IntPtr setting, byte[] buffer, ref uint bufferSize);
		[DllImport("powrprof.dll")]
		private static extern uint PowerWriteFriendlyName(IntPtr rootKey, ref Guid scheme, IntPtr subGroup, IntPtr setting, byte[] buffer, uint bufferSize);
		[DllImport("powrprof.dll")]
		private static extern uint PowerReadACValueIndex(IntPtr rootKey, ref Guid scheme, ref Guid subGroup, ref Guid setting, out uint value);
		[DllImport("powrprof.dll")]
		private static extern uint PowerWriteACValueIndex(IntPtr rootKey, ref Guid scheme, ref Guid subGroup, ref Guid setting, uint value);
		[DllImport("powrprof.dll")]
		private static extern uint PowerDuplicateScheme(IntPtr rootKey, ref Guid source, ref IntPtr destination);
		[DllImport("powrprof.dll")]
		private static extern uint PowerDeleteScheme(IntPtr rootKey, ref Guid scheme);
		[DllImport("powrprof.dll")]
		private static extern uint PowerRestoreIndividualDefaultPowerScheme(ref Guid scheme);

		private PowerPlanAgent()
		{
		}

		public static PowerPlanAgent getInstance()
		{
			lock (_obj)
			{
				return _instance ?? (_instance = new PowerPlanAgent());
			}
		}

		public string GetActivePowerPlanName()
		{
			return GetName(ActiveScheme());
		}

		public PowerTimeoutSettings GetTimeoutSettings()
		{
			return ReadPlan(ActiveScheme()).powerSettings;
		}

		public bool SetTimeoutSettings(PowerTimeoutSettings settings)
		{
			Guid active = ActiveScheme();
			return WriteTimeouts(active, settings) && PowerSetActiveScheme(IntPtr.Zero, ref active) == 0;
		}

		/// <summary>Whether the screen dims on lock (the plug-in's own setting, per user).</summary>
		public bool GetScreenLockBrightnessChangeSetting()
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evritra\PWRMGRV"))
			{
				return key != null && Convert.ToInt32(key.GetValue("ScreenLockBrightnessChange", 0)) != 0;
			}
		}

		public void SetScreenLockBrightnessChangeSetting(bool enable)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Evritra\PWRMGRV"))
			{
				key.SetValue("ScreenLockBrightnessChange", enable ? 1 : 0);
			}
		}

		public void GetGlobalSettings(ref PowerButtonActionType powerButtonAction, ref YesNoType passwordOnStandby)
		{
			Guid active = ActiveScheme();
			powerButtonAction = (PowerButtonActionType)ReadAC(active, SUB_BUTTONS, POWER_BUTTON_ACTION);
			passwordOnStandby = ReadAC(active, SUB_NONE, LOCK_CONSOLE_ON_WAKE) != 0 ? YesNoType.Yes : YesNoType.No;
		}

		public bool SetPowerButtonAction(PowerButtonActionType action)
		{
			return WriteActive(SUB_BUTTONS, POWER_BUTTON_ACTION, (uint)action);
		}

		public bool SetPwdOnStandbyResume(YesNoType password)
		{
			return WriteActive(SUB_NONE, LOCK_CONSOLE_ON_WAKE, password == YesNoType.Yes ? 1u : 0u);
		}

		/// <summary>Creates a plan from the active one with the given name and settings.</summary>
		public bool NewPowerPlan(NewPowerPlanSettings settings)
		{
			Guid active = ActiveScheme();
			IntPtr created = IntPtr.Zero;
			uint result = PowerDuplicateScheme(IntPtr.Zero, ref active, ref created);
			if (result != 0)
			{
				Logger.Log(Logger.LogSeverity.Error, "PowerDuplicateScheme failed: {0}", result);
				return false;
			}
			Guid plan = Marshal.PtrToStructure<Guid>(created);
			Marshal.FreeHGlobal(created);
			return SetName(plan, settings.strPlanName) && WritePlan(plan, settings);
		}

		/// <summary>Changes the settings of the plan named strPlanName, and renames it to strNewPlanName when one is given.</summary>
		public bool EditPowerPlan(NewPowerPlanSettings settings)
		{
			Guid? plan = FindPlan(settings.strPlanName);
			if (plan == null)
				return false;
			Guid guid = plan.Value;
			if (!string.IsNullOrEmpty(settings.strNewPlanName) && !SetName(guid, settings.strNewPlanName))
				return false;
			return WritePlan(guid, settings) && (guid != ActiveScheme() || PowerSetActiveScheme(IntPtr.Zero, ref guid) == 0);
		}

		public bool SetActivePowerPlan(string name)
		{
			Guid? plan = FindPlan(name);
			Guid guid = plan.GetValueOrDefault();
			return plan != null && PowerSetActiveScheme(IntPtr.Zero, ref guid) == 0;
		}

		public bool RestorePowerPlan(string name)
		{
			Guid? plan = FindPlan(name);
			Guid guid = plan.GetValueOrDefault();
			if (plan == null || PowerRestoreIndividualDefaultPowerScheme(ref guid) != 0)
				return false;
			return guid != ActiveScheme() || PowerSetActiveScheme(IntPtr.Zero, ref guid) == 0;
		}

		/// <summary>Deletes a plan; Windows keeps the active plan.</summary>
		public bool DeletePowerPlan(string name)
		{
			Guid? plan = FindPlan(name);
			Guid guid = plan.GetValueOrDefault();
			return plan != null && PowerDeleteScheme(IntPtr.Zero, ref guid) == 0;
		}

		/// <summary>Adds the plans of a power plan file, or updates the plans of the same name.</summary>
		public bool ImportPowerPlan(string filePath)
		{
			List<NewPowerPlanSettings> plans = new DPMSettingXml().LoadFile(filePath);
			bool result = plans.Count > 0;
			foreach (NewPowerPlanSettings plan in plans)
			{
				result &= FindPlan(plan.strPlanName) == null ? NewPowerPlan(plan) : EditPowerPlan(plan);
			}
			return result;
		}

		public void ExportPowerPlan(string filePath)
		{
			List<NewPowerPlanSettings> plans = new List<NewPowerPlanSettings>();
			foreach (Guid plan in Schemes())
			{
				plans.Add(ReadPlan(plan));
			}
			new DPMSettingXml().SaveTo(plans, filePath);
		}

		/// <summary>Estimates a plan's performance, heat and power use from its processor speed and brightness (0-100 each).</summary>
		public PowerUsageStruct ComputePowerPerformance(int cpuSpeed, int brightness)
		{
			int cpu = (int)CpuPercentOf(cpuSpeed);
			brightness = Math.Max(0, Math.Min(brightness, 100));
			PowerUsageStruct usage = new PowerUsageStruct();
			usage.iPerformance = cpu;
			usage.iTemperature = (cpu * 9 + brightness) / 10;
			usage.iPowerUsage = (cpu * 7 + brightness * 3) / 10;
			return usage;
		}

		public List<PowerPlan> GetAllPowerPlans()
		{
			List<PowerPlan> plans = new List<PowerPlan>();
			foreach (Guid guid in Schemes())
			{
				NewPowerPlanSettings settings = ReadPlan(guid);
				plans.Add(new PowerPlan
				{
					Name = settings.strPlanName,
					SuspendTimeout_AC = settings.powerSettings.iSuspendTimeoutMinutesAC,
					HiberTimeout_AC = settings.powerSettings.iHiberTimeoutMinutesAC,
					HDDTimeout_AC = settings.powerSettings.iHddTimeoutMinutesAC,
					VideoTimeout_AC = settings.powerSettings.iVideoTimeoutMinutesAC,
					CpuSpeed_AC = (uint)settings.cpuSpeed,
					Bright_AC = settings.iBrightness,
				});
			}
			return plans;
		}

		/// <summary>The display brightness (percent) of the active plan.</summary>
		public uint GetBrightness()
		{
			return ReadAC(ActiveScheme(), SUB_VIDEO, VIDEO_BRIGHTNESS);
		}

		public bool SetBrightness(int brightness)
		{
			return WriteActive(SUB_VIDEO, VIDEO_BRIGHTNESS, (uint)Math.Max(0, Math.Min(brightness, 100)));
		}

		public int GetCurrentBrightnessLevel()
		{
			return (int)GetBrightness();
		}

		/// <summary>The active plan's hard disk timeout, in seconds.</summary>
		public uint GetHddTimeout()
		{
			return ReadAC(ActiveScheme(), SUB_DISK, DISK_TIMEOUT);
		}

		public bool SetHddTimeout(uint seconds)
		{
			return WriteActive(SUB_DISK, DISK_TIMEOUT, seconds);
		}

		private static Guid ActiveScheme()
		{
			IntPtr active;
			if (PowerGetActiveScheme(IntPtr.Zero, out active) != 0)
				return Guid.Empty;
			Guid guid = Marshal.PtrToStructure<Guid>(active);
			Marshal.FreeHGlobal(active);
			return guid;
		}

		private static List<Guid> Schemes()
		{
			const uint ACCESS_SCHEME = 16;
			List<Guid> schemes = new List<Guid>();
			Guid guid = Guid.Empty;
			uint size = 16;
			for (uint index = 0; PowerEnumerate(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ACCESS_SCHEME, index, ref guid, ref size) == 0; index++)
			{
				schemes.Add(guid);
			}
			return schemes;
		}

		private static Guid? FindPlan(string name)
		{
			foreach (Guid guid in Schemes())
			{
				if (string.Equals(GetName(guid), name, StringComparison.Ordinal))
					return guid;
			}
			Logger.Log(Logger.LogSeverity.Error, "No power plan named {0}", name);
			return null;
		}

		private static string GetName(Guid scheme)
		{
			byte[] buffer = new byte[512];
			uint size = (uint)buffer.Length;
			if (PowerReadFriendlyName(IntPtr.Zero, ref scheme, IntPtr.Zero, IntPtr.Zero, buffer, ref size) != 0)
				return string.Empty;
			return Encoding.Unicode.GetString(buffer, 0, (int)size).TrimEnd('\0');
		}

		private static bool SetName(Guid scheme, string name)
		{
			byte[] buffer = Encoding.Unicode.GetBytes((name ?? string.Empty) + "\0");
			return PowerWriteFriendlyName(IntPtr.Zero, ref scheme, IntPtr.Zero, IntPtr.Zero, buffer, (uint)buffer.Length) == 0;
		}

		private static uint ReadAC(Guid scheme, Guid subGroup, Guid setting)
		{
			uint value;
			return PowerReadACValueIndex(IntPtr.Zero, ref scheme, ref subGroup, ref setting, out value) == 0 ? value : 0;
		}

		private static bool WriteAC(Guid scheme, Guid subGroup, Guid setting, uint value)
		{
			uint result = PowerWriteACValueIndex(IntPtr.Zero, ref scheme, ref subGroup, ref setting, value);
			if (result != 0)
				Logger.Log(Logger.LogSeverity.Error, "PowerWriteACValueIndex failed: {0}", result);
			return result == 0;
		}

		private static bool WriteActive(Guid subGroup, Guid setting, uint value)
		{
			Guid active = ActiveScheme();
			return WriteAC(active, subGroup, setting, value) && PowerSetActiveScheme(IntPtr.Zero, ref active) == 0;
		}

		private static bool WriteTimeouts(Guid scheme, PowerTimeoutSettings settings)
		{
			return WriteAC(scheme, SUB_DISK, DISK_TIMEOUT, settings.iHddTimeoutMinutesAC * 60)
				&& WriteAC(scheme, SUB_SLEEP, HIBERNATE_TIMEOUT, settings.iHiberTimeoutMinutesAC * 60)
				&& WriteAC(scheme, SUB_SLEEP, STANDBY_TIMEOUT, settings.iSuspendTimeoutMinutesAC * 60)
				&& WriteAC(scheme, SUB_VIDEO, VIDEO_TIMEOUT, settings.iVideoTimeoutMinutesAC * 60);
		}

		private static bool WritePlan(Guid scheme, NewPowerPlanSettings settings)
		{
			return WriteTimeouts(scheme, settings.powerSettings)
				&& WriteAC(scheme, SUB_PROCESSOR, PROCESSOR_MAXIMUM, CpuPercentOf((int)settings.cpuSpeed))
				&& WriteAC(scheme, SUB_VIDEO, VIDEO_BRIGHTNESS, Math.Min(settings.iBrightness, 100));
		}

		/// <summary>The processor maximum (percent) of a CpuSpeedType; a speed out of range counts as the nearest one.</summary>
		private static uint CpuPercentOf(int cpuSpeed)
		{
			return CpuPercent[Math.Max(0, Math.Min(cpuSpeed, CpuPercent.Length - 1))];
		}

		private static NewPowerPlanSettings ReadPlan(Guid scheme)
		{
			NewPowerPlanSettings settings = new NewPowerPlanSettings();
			settings.strPlanName = GetName(scheme);
			settings.powerSettings.iHddTimeoutMinutesAC = ReadAC(scheme, SUB_DISK, DISK_TIMEOUT) / 60;
			settings.powerSettings.iHiberTimeoutMinutesAC = ReadAC(scheme, SUB_SLEEP, HIBERNATE_TIMEOUT) / 60;
			settings.powerSettings.iSuspendTimeoutMinutesAC = ReadAC(scheme, SUB_SLEEP, STANDBY_TIMEOUT) / 60;
			settings.powerSettings.iVideoTimeoutMinutesAC = ReadAC(scheme, SUB_VIDEO, VIDEO_TIMEOUT) / 60;
			int index = Array.IndexOf(CpuPercent, ReadAC(scheme, SUB_PROCESSOR, PROCESSOR_MAXIMUM));
			settings.cpuSpeed = (CpuSpeedType)Math.Max(index, 0);
			settings.iBrightness = ReadAC(scheme, SUB_VIDEO, VIDEO_BRIGHTNESS);
			return settings;
		}
	}
}
