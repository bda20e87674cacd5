/*
 * Names the two callers and two quick-setting features as plain strings; both feature names match
 * the last segment of a gaming tag in CommonConstRegString.
 */
namespace Evritra.Modern.Contracts.QuickSetting
{
	// 属于哪个调用者
	public static class QuickSettingCaller
	{
		public const string ExperienceCaller = "Experience";

		public const string ToastCaller = "Toast";
	}

	// 快速设置中有含有的开关
	public static class QuickSettingFeatureName
    {
		public const string NetworkBoostFeature = "NetworkBoost";

		public const string AutoCloseFeature = "AutoClose";
    }
}
