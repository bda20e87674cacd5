/*
 * Names the network-boost switch in the shared Setting key, with lower-case on/off values matching
 * CommonConstString.SwitchOn and SwitchOff, plus string field names and the integer
 * LimitedListNum.
 */
namespace Evritra.Modern.Contracts.NetworkBoost
{
	#region NetworkBoostRegString

	public static class NetworkBoostRegString
	{
		#region 网络加速定义
		public const string NetworkBoostSettingReg = "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Setting";
		public const string NetworkBoostStatusReg = "NetworkBoostStatus";
		/// <summary>
		/// Compared as text, so "On" with a capital letter does not equal this value under ordinal
		/// comparison.
		/// </summary>
		public const string NetworkBoostStatusOpen = "on";
		public const string NetworkBoostStatusClose = "off";
		#endregion
	}

    public static class NetworkBoostString
    {
        public const string ProcessDescription = "ProcessDescription";
        public const string ProcessPath = "ProcessPath"; public const string IconName = "IconName";
        public const string FbnetFilter = "FbnetFilter";
        public const string Install = "Install";
        public const string Uninstall = "Uninstall";
        public const int LimitedListNum=5;
    }
    #endregion //NetworkBoostRegString

}
