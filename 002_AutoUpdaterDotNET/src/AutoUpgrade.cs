/*
 * Checks a server for a newer version and, when one exists, downloads a cab package and starts its
 * installation. The constructor points DownLoader and Installer at the same file inside the
 * download path and adjusts the process-wide TLS settings. UpgradeAsync calls IsLastAsync first,
 * which fetches and stores upgradeInfo. The download step then reads that stored field, so the
 * steps must run in this order. A failed check clears the field and returns false, which
 * UpgradeAsync treats as nothing to do.
 */
using System;
using System.Threading.Tasks;
using System.IO;

namespace AutoUpdaterDotNET
{
    public class AutoUpgrade
    {

        private readonly PrepareUpgrade prepareUpgrade;
        private readonly Installer installer;
        private readonly DownLoader downLoader;
        private readonly Version CurrentVersion;
        /// <summary>
        /// Replaced on every IsLastAsync call, and set to null when that call fails.
        /// </summary>
        private UpgradeInfo upgradeInfo;
        private readonly ILogger logger;

        public AutoUpgrade(UpgradeParam upgradeParam, IValidator validator, ILogger logger)
        {
            if (upgradeParam == null) { throw new ArgumentNullException(nameof(upgradeParam)); }
            // UpgradeInfoUri and InstallationPath are not checked here; the PrepareUpgrade and
            // Installer constructors reject them instead.
            if (upgradeParam.CurrentVersion == null || upgradeParam.DownloadPath == null) { throw new ArgumentException(nameof(upgradeParam)); }
            if(validator == null) { throw new ArgumentNullException(nameof(validator)); }
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));

            this.CurrentVersion = upgradeParam.CurrentVersion;
            // DownLoader writes this exact path and Installer reads it, so both must get the same
            // string.
            string targetFile = Path.Combine(upgradeParam.DownloadPath, "EvritraFirstRunExperiencePackage.cab");
            this.prepareUpgrade = new PrepareUpgrade(upgradeParam.UpgradeInfoUri, validator, logger);
            this.downLoader = new DownLoader(targetFile, logger);
            this.installer = new Installer(targetFile, upgradeParam.InstallationPath, validator, logger);

            SecurityProtocol.SetSecurityProtocol();
        }

        public async Task UpgradeAsync() {
            // A false result caused by an exception leaves upgradeInfo null, and the null check
            // stops here instead of downloading.
            if(await IsLastAsync() || upgradeInfo == null) { return; }

            await downLoader.DownLoadAsync(upgradeInfo.DownloadUri);
            await installer.InstallAsync();
        }

        /// <summary>
        /// get lastVersion from server to check installation version
        /// </summary>
        /// <returns>true or false</returns>
        public async Task<bool> IsLastAsync() {
            try
            {
                this.upgradeInfo = await prepareUpgrade.GetUpgradeInfoAsync();
                this.logger.LoggerInfo($"AutoUpdater: LastVersion is {upgradeInfo.LastVersion} compare to" +
                    $" Installationversion {CurrentVersion}");
                // LastVersion 1.3.0 against 1.2.0 gives false, so an upgrade runs; equal versions
                // give true. "1.2" compares lower than "1.2.0" because the missing build part
                // counts as -1.
                return upgradeInfo.LastVersion <= CurrentVersion;
            }
            catch(Exception ex)
            {
                // Network, signature, XML or version-parse errors all land here, so callers see
                // them only as "not latest".
                this.upgradeInfo = null;
                this.logger.LoggerError("AutoUpgrade: IsLastAsync method produce a exception " + ex.Message);
                return false;
            }
        }

    }
}
