/*
 * Answers audio codec and Dolby mode questions through one lazily created instance. The direct
 * calls go to a NativeDolby object in this process. The methods ending in 64 start a hidden 64-bit
 * PowerShell, which loads the amd64 builds of this library and two companion assemblies and runs
 * one InternalEntry method. After that process ends, the answer is read back from HKCU
 * SOFTWARE\Evritra\Multimedia.Subsystem. That registry value is the only channel between the two
 * processes, so each value name here must stay in step with the entry method that fills it.
 */
using System;

using System.Reflection;

using Evritra.Multimedia.Native.Dispatch;
using Evritra.Multimedia.Core.CoreDolby.DolbyAudioX2;

using Microsoft.Win32;

using System.Management.Automation;

namespace Evritra.Multimedia.Core.CoreDolby
{
	/// <summary>
	/// Dolby Audio API Layer.
	/// </summary>
	public sealed class DolbyAccess
	{
		/// <summary>
		/// Lazy&lt;T&gt; in its default mode builds the instance once, even when several threads
		/// ask for it first at the same time, so every caller shares one NativeDolby object.
		/// </summary>
		private static readonly Lazy<DolbyAccess> lazy = new Lazy<DolbyAccess>(() => new DolbyAccess());
		public static DolbyAccess Instance { get { return lazy.Value; } }

		private NativeDolby _nd;

		private DolbyAccess()
		{
			_nd = new NativeDolby();
		}

		/// <summary>
		/// Forwards to NativeDolby, which fills the four version parts through the ref arguments;
		/// the native status code is returned unchanged.
		/// </summary>
		public Int32 GetDolbyDS1Version(ref Int32 ver3, ref Int32 ver2, ref Int32 ver1, ref Int32 ver0)
		{
			return _nd.GetDolbyDS1Version(ref ver3, ref ver2, ref ver1, ref ver0);
		}

		public Int32 GetPcee3sMode(ref Int32 mode)
		{
			return _nd.GetPcee3sMode(ref mode);
		}

		public Int32 SetPcee3sMode(Int32 mode)
		{
			return _nd.SetPcee3sMode(mode);
		}

		/// <summary>
		/// True only when the native query returns 0 and also sets ret to 1. Starting ret at -1
		/// means a call that leaves ret unchanged does not count as support.
		/// </summary>
		public Boolean IsRealtekComSupported()
		{
			Int32 ret = -1;
			Boolean result = false;
			if ((_nd.IsRealtekInterfaceSupported(ref ret) == 0) && (ret == 1))
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Follows the same rule as the Realtek check, using the Conexant query.
		/// </summary>
		public Boolean IsConexantComSupported()
		{
			Int32 ret = -1;
			Boolean result = false;
			if ((_nd.IsConexantInterfaceSupported(ref ret) == 0) && (ret == 1))
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Runs the DS1 check in a 64-bit process and returns true only when DolbyDS164Support then
		/// reads exactly 1. A missing or non-DWORD value reads as -1 and gives false.
		/// </summary>
		public Boolean IsDolbyDS1Supported64()
		{
			Boolean result = false;

			using (PowerShell PowerShellInstance = PowerShell.Create())
			{
				// start-process launches the powershell.exe found through %windir%\sysnative, the
				// alias a 32-bit process uses to reach the 64-bit system folder. The -wait switch
				// blocks until that child process ends, so the registry read below comes after it,
				// and -windowstyle hidden keeps its console window off screen.
				String command = "start-process " + Environment.GetEnvironmentVariable("windir") + "\\sysnative\\WindowsPowerShell\\v1.0\\powershell -arg \"& { [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.Native.Dispatch.dll'); [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.Core.dll'); [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.ConsoleDispatch.dll'); [Evritra.Multimedia.ConsoleDispatch.InternalEntry]::CheckDS164(); }\" -windowstyle hidden -wait";
				// The PowerShell hosted in this process only runs the start-process line, and its
				// output is discarded.
				PowerShellInstance.AddScript(command);
				PowerShellInstance.Invoke();

				if (RegistryAccess.GetInt(RegistryHive.CurrentUser, RegistryView.Default, @"SOFTWARE\Evritra\Multimedia.Subsystem", "DolbyDS164Support") == 1)
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Fills both flags from a single 64-bit run. Each flag is true only when its own value,
		/// Dolby64Realtek or Dolby64Conexant, reads 1.
		/// </summary>
		public void IsRealtekAndConexantSupported64(ref Boolean realtek, ref Boolean conexant)
		{
			using (PowerShell PowerShellInstance = PowerShell.Create())
			{
				String command = "start-process " + Environment.GetEnvironmentVariable("windir") + "\\sysnative\\WindowsPowerShell\\v1.0\\powershell -arg \"& { [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.Native.Dispatch.dll'); [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.Core.dll'); [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.ConsoleDispatch.dll'); [Evritra.Multimedia.ConsoleDispatch.InternalEntry]::CheckRealtekAndConexantSupport64(); }\" -windowstyle hidden -wait";
				PowerShellInstance.AddScript(command);
				PowerShellInstance.Invoke();

				Int32 dr = RegistryAccess.GetInt(RegistryHive.CurrentUser, RegistryView.Default, @"SOFTWARE\Evritra\Multimedia.Subsystem", "Dolby64Realtek");
				realtek = dr == 1 ? true : false;
				Int32 dc = RegistryAccess.GetInt(RegistryHive.CurrentUser, RegistryView.Default, @"SOFTWARE\Evritra\Multimedia.Subsystem", "Dolby64Conexant");
				conexant = dc == 1 ? true : false;
			}
		}

		/// <summary>
		/// Returns the raw Dolby64Pcee3sMode value read after the child ends, or -1 when that value
		/// is missing or not a DWORD.
		/// </summary>
		public Int32 GetPcee3sCurrentMode64()
		{
			using (PowerShell PowerShellInstance = PowerShell.Create())
			{
				String command = "start-process " + Environment.GetEnvironmentVariable("windir") + "\\sysnative\\WindowsPowerShell\\v1.0\\powershell -arg \"& { [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.Native.Dispatch.dll'); [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.Core.dll'); [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.ConsoleDispatch.dll'); [Evritra.Multimedia.ConsoleDispatch.InternalEntry]::GetPcee3sMode64(); }\" -windowstyle hidden -wait";
				PowerShellInstance.AddScript(command);
				PowerShellInstance.Invoke();

				return RegistryAccess.GetInt(RegistryHive.CurrentUser, RegistryView.Default, @"SOFTWARE\Evritra\Multimedia.Subsystem", "Dolby64Pcee3sMode");
			}
		}

		/// <summary>
		/// Differs from GetPcee3sCurrentMode64 only in which entry method the child runs; both read
		/// the same Dolby64Pcee3sMode value.
		/// </summary>
		public Int32 GetPcee3sCurrentModeApartment64()
		{
			using (PowerShell PowerShellInstance = PowerShell.Create())
			{
				String command = "start-process " + Environment.GetEnvironmentVariable("windir") + "\\sysnative\\WindowsPowerShell\\v1.0\\powershell -arg \"& { [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.Native.Dispatch.dll'); [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.Core.dll'); [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.ConsoleDispatch.dll'); [Evritra.Multimedia.ConsoleDispatch.InternalEntry]::GetPcee3sModeApartment64(); }\" -windowstyle hidden -wait";
				PowerShellInstance.AddScript(command);
				PowerShellInstance.Invoke();

				return RegistryAccess.GetInt(RegistryHive.CurrentUser, RegistryView.Default, @"SOFTWARE\Evritra\Multimedia.Subsystem", "Dolby64Pcee3sMode");
			}
		}

		/// <summary>
		/// The mode is written into the script as decimal text, so mode 3 becomes
		/// SetPcee3sMode64(3). The return is the Dolby64Pcee3sMode value read after the child ends,
		/// not a status code, so a caller can compare it with the mode it asked for.
		/// </summary>
		public Int32 SetPcee3sCurrentMode64(Int32 mode)
		{
			using (PowerShell PowerShellInstance = PowerShell.Create())
			{
				String command = "start-process " + Environment.GetEnvironmentVariable("windir") + "\\sysnative\\WindowsPowerShell\\v1.0\\powershell -arg \"& { [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.Native.Dispatch.dll'); [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.Core.dll'); [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.ConsoleDispatch.dll'); [Evritra.Multimedia.ConsoleDispatch.InternalEntry]::SetPcee3sMode64(" + mode + "); }\" -windowstyle hidden -wait";
				PowerShellInstance.AddScript(command);
				PowerShellInstance.Invoke();

				return RegistryAccess.GetInt(RegistryHive.CurrentUser, RegistryView.Default, @"SOFTWARE\Evritra\Multimedia.Subsystem", "Dolby64Pcee3sMode");
			}
		}

		/// <summary>
		/// Works like SetPcee3sCurrentMode64 but runs SetPcee3sModeApartment64 in the child, and
		/// returns the same registry value.
		/// </summary>
		public Int32 SetPcee3sCurrentModeApartment64(Int32 mode)
		{
			using (PowerShell PowerShellInstance = PowerShell.Create())
			{
				String command = "start-process " + Environment.GetEnvironmentVariable("windir") + "\\sysnative\\WindowsPowerShell\\v1.0\\powershell -arg \"& { [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.Native.Dispatch.dll'); [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.Core.dll'); [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + "\\amd64\\Evritra.Multimedia.ConsoleDispatch.dll'); [Evritra.Multimedia.ConsoleDispatch.InternalEntry]::SetPcee3sModeApartment64(" + mode + "); }\" -windowstyle hidden -wait";
				PowerShellInstance.AddScript(command);
				PowerShellInstance.Invoke();

				return RegistryAccess.GetInt(RegistryHive.CurrentUser, RegistryView.Default, @"SOFTWARE\Evritra\Multimedia.Subsystem", "Dolby64Pcee3sMode");
			}
		}
	}
}
