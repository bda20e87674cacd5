/*
 * Names the key-lock plugin's registry locations: its auto-enable setting under
 * CommonConstRegString.AutoSettingsRegPath, touchpad and Windows-key status events under Event,
 * and lock status and lock reasons under Data. Each path is followed by the value name read under
 * it.
 */
namespace Evritra.Modern.Contracts.Locker
{
	using System;

	#region LockerRegString

	public static class LockerRegString
	{
		#region Keylock自启动状态地址

		public const string AutoEnableKeyLockReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\AutoEnableSettings\AutoEnableKeyLock";
		public const string AutoEnableKeyLock = @"AutoEnableKeyLock";
        #endregion
        #region Touchpend锁状态事件地址

        public const string TouchpadStatusEventReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\KeyLockerPlugin\TouchpadStatusEvent";
		public const string TouchpadStatus=@"TouchpadStatus";
        #endregion
        #region Winkey锁状态事件地址

        public const string WinKeyStatusEventReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\KeyLockerPlugin\WinKeyStatusEvent";
		public const string WinKeyStatus=@"WinKeyStatus";
        #endregion
        #region Keylock
        public const string KeyLockerPluginReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\KeyLockerPlugin";
		/// <summary>
		/// Registry value names are case-insensitive on Windows, so the lower-case start of
		/// keylockStatus makes no difference to the registry lookup.
		/// </summary>
		public const string keylockStatus=@"keylockStatus";
        #endregion
        #region 触控板和WIN键锁定原因

        public const string KeyLockerPluginLockReasonReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\KeyLockerPluginLockReason";
		public const string Touchpadlockflag=@"Touchpadlockflag";
		public const string Winkeylockflag=@"Winkeylockflag";
        #endregion
    }
    #endregion //LockerRegString String

}
