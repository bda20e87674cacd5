/*
 * Holds the hardware-info plugin's registry key, a subkey of CommonConstRegString.DataRegPath, and
 * two value names kept beside it.
 */
namespace Evritra.Modern.Contracts.Hardwareinfo
{
	#region HardwareInfoValueString
	public static class HardwareInfoRegString
	{
	     #region HardwareInfoReg
	     public const string HardwareInfoPluginReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\HardwareInfoPlugin";
	     #endregion  //HardwareInfoReg
	     #region GetHardwareInfoSupportVersion
	     public const string GetHardwareInfoSupportVersion = @"GetHardwareInfoSupportVersion";
	     #endregion  //GetHardwareInfoSupportVersion
	     #region GetCpuFrequency
	     public const string GetCpuFrequency = @"GetCpuFrequency";
	     #endregion  //GetCpuFrequency
	}
	#endregion //HardwareInfoValueString

}
