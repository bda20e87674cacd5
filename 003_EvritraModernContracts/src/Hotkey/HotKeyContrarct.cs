/*
 * Names the registry keys for each gaming hotkey under one HotKey parent, the value names they
 * share, and an initial integer per hotkey.
 */
namespace Evritra.Modern.Contracts.Hotkey
{
	#region HotKeyString

	public static class HotKeyRegString
	{
		#region HotKey父节点地址
		public const string HotKeyParantReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey";
		#endregion
		#region 防误触热键地址
		public const string AntiMisoperationTouchReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey\AntiMisoperationTouch";
		#endregion
		#region 极热区热键地址
		public const string ExtremeHeatReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey\ExtremeHeat";
		#endregion
		#region 视频截取键开关地址
		public const string VideoCaptureReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey\VideoCapture";
		#endregion
		#region 视频截取快捷键地址：User控制面板
		public const string VideoCaptureUserReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey\VideoCaptureUser";
		#endregion
		#region Magic-Y键开或关状态地址
		public const string MagicYKeyReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey\MagicYKey";
		#endregion
		#region 共有值名地址
		/// <summary>
		/// These carry no path, so a caller pairs them with one of the hotkey keys above.
		/// </summary>
		public const string HotkeyValue = @"HotkeyValue";
		public const string Valid = @"Valid";
		#endregion
	}

	/// <summary>
	/// Each constant shares its name with a hotkey key above, except MagicYKey, which has no
	/// initial value here; the numbers are used as given.
	/// </summary>
	public static class HotkeyInitValue
	{
		public const int AntiMisoperationTouch = 50;
		public const int ExtremeHeat = 49;
		public const int VideoCapture = 133;
		public const int VideoCaptureUser = 57;
	}
	#endregion //HotKeyString

}
