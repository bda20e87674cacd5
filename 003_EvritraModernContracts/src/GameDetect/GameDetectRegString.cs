/*
 * Supplies registry subkey paths as read-only strings, each paired with the name of a value under
 * it; nothing here accesses the registry.
 */
namespace Evritra.Modern.Contracts.GameDetect
{
    public static class GameDetectRegString
    {
        /// <summary>
        /// 注册表值，用来区分游戏是否运行
        /// </summary>
        public readonly static string RegGameEventPath = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\GameDetectHelperPlugin\GameStartEvent";
        /// <summary>
        /// Value names are kept apart from the paths because a registry value is addressed by its
        /// key and its name separately.
        /// </summary>
        public readonly static string RegGameEventValue = @"GameRunningState";

        /// <summary>
        /// 注册表值，用来区分是否开启自动发送特性功能
        /// </summary>
        public readonly static string RegGameAutoPath = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Setting";
        public readonly static string RegGameAutoValue = @"EnableAutoGameMode";
    }
}
