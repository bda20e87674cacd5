/*
 * Names the registry key holding macro-key entries, the value names for each entry's type and key
 * data, and the on/off switch value.
 */
namespace Evritra.Modern.Contracts.MagicYKey
{
    //存储注册表的内容格式
    public static class MacroKeyRegString
	{
		#region ID格式存储在这里
		public const string MacroKeyPluginReg = "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Data\\MagicYKeyPlugin";
		#endregion
		#region ID对应的类型
		public const string MacroKeyType = "type";
		#endregion
        #region ID对应具体执行的内容
        public const string MacroKeyInfor = "keyinfo";
		#endregion
		#region 总开关
		/// <summary>
		/// Same Setting key as the network-boost and optimizer switches; only the value name tells
		/// them apart.
		/// </summary>
		public const string MacroKeySwitchReg = "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Setting";
		public const string MacroKeySwitch = "MacroApplyStatus";
		#endregion
		#region DataCollection 节点地址
		public const string MacroKeyDataCollection = "DataCollection";
		#endregion
	}
}
