/*
 * Gathers the registry paths, value names and status strings that the gaming plugin's parts share,
 * as compile-time constants. None of the paths names a hive, so a caller opens each one under a
 * root key of its own choosing. The Data, Event, Toast, HotKey and Setting subkeys of the
 * GamingPlugin node come back in the other contract classes, so renaming one here means checking
 * those too. Because these are const, their text is copied into each assembly that uses them at
 * build time, so a changed value needs those assemblies rebuilt.
 */
namespace Evritra.Modern.Contracts.GameCommon
{
	#region CommonConstRegString

	public static class CommonConstRegString
	{
		#region auto settings registry
		/// <summary>
		/// auto settings registry
		/// </summary>
		public const string AutoSettingsRegPath = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\AutoEnableSettings" ;
		#endregion

		#region gaming ACDC event 
		/// <summary>
		/// gaming ACDC event 
		/// </summary>
		public const string RegACDCModePath = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\Common\ACDCModeChangeEvent" ;
		public const string RegACDCModeValue = @"ACDCMode" ;
		#endregion

		#region AppApplicability Tags
		
		/// <summary>
		/// Unlike the other paths, this one names the WOW6432Node redirect directly, so a 64-bit
		/// reader reaches the key that 32-bit registry views see.
		/// </summary>
		public const string AppTagsRegPath = @"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags" ;
		public const string AppTagsValue = @"System.Profile.Gaming";
		public const string AppTagsGamingLite="System.Profile.LiteGaming";
		/// <summary>
		/// Same text as AppTagsLightingValue, so a match against either constant finds the same
		/// tag.
		/// </summary>
		public const string AppTagsLightValue = @"System.Profile.Gaming.Lighting";
		public const string AppTagsNetworkBoostValue = @"System.Profile.Gaming.NetworkBoost";
		public const string AppTagsAutoCloseValue = @"System.Profile.Gaming.AutoClose";
		public const string AppTagsHybridModeValue = @"System.Profile.Gaming.HybridMode";
		public const string AppTagsThermalModeValue = @"System.Profile.Gaming.ThermalMode";
		public const string AppTagsMacroKeyValue = @"System.Profile.Gaming.MacroKey";
		public const string AppTagsOverDriveValue = @"System.Profile.Gaming.OverDrive";
		public const string AppTagsRAMOCValue = @"System.Profile.Gaming.RAMOverClock";
		public const string AppTagsCPUOCValue = @"System.Profile.Gaming.CPUOverClock";
		public const string AppTagsGPUOCValue = @"System.Profile.Gaming.GPUOverClock";
		public const string AppTagsLightingValue = @"System.Profile.Gaming.Lighting";
		public const string AppTagsInputControlValue = @"System.Profile.Gaming.Inputcontrol";
		#endregion AppApplicability Tags
		
		#region  TestName
		public const string TestNameString = "YPfujs_Odo}azgm~IC~xu\u007FdaA]lm|khw@JSU}a[G\r~J]]IY^\u0015`VEZ" ;
		#endregion    //  TestName

		#region gaming data registry
		public const string DataRegPath = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data" ;
		#endregion

		#region gaming want notify registry
		public const string ToastNetworkBst = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Toast\NetworkBst";

		/// <summary>
		/// These three are value names, not key paths, so a caller opens a key first and then reads
		/// them.
		/// </summary>
		public const string OffAlarmKey = @"OffAlarm" ;
		public const string FeatureTipsKey="FeatureTips";
		public const string Times = @"Times";

		public const string ToastAutoClose = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Toast\AutoClose";
		public const string Toast = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Toast";
		#endregion
	}
	#endregion CommonConstRegString

	#region CommonConstString

	public static class CommonConstString
	{
		#region key did success
		/// <summary>
		/// key did success
		/// </summary>
		public const string KeyDidsuccess = @"Didsuccess" ;
		#endregion
		
		#region value on of off
		/// <summary>
		/// value on / off
		/// </summary>
		public const string StatusOn = @"On" ;
		public const string StatusOff = @"Off" ;
		public const string StatusSuccess = "Success";
		public const string StatusFailed = "Failed";
		/// <summary>
		/// StatusOn and StatusOff start with a capital letter while SwitchOn and SwitchOff are
		/// lower-case, so an ordinal comparison treats "On" and "on" as different.
		/// </summary>
		public const string SwitchOn = @"on" ;
		public const string SwitchOff = @"off" ;
		#endregion

		/// <summary>
		/// Matches the classic Windows path-length limit of 260 characters, including the
		/// terminating null.
		/// </summary>
		public const int MAX_PATH = 260;
	}
	#endregion //CommonConstString
}
