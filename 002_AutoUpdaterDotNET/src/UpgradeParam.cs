/*
 * Settings for AutoUpgrade. Its constructor requires CurrentVersion and DownloadPath; the helper
 * classes check the URI and installation path.
 */
using System;

namespace AutoUpdaterDotNET
{
    public class UpgradeParam
    {
        public Uri UpgradeInfoUri { get; set; }
        /// <summary>
        /// 临时下载路径
        /// </summary>
        public string DownloadPath { get; set; }
        /// <summary>
        /// 最终更新的安装路径
        /// </summary>
        public string InstallationPath { get; set; }
        public Version CurrentVersion { get; set; }
    }
}
