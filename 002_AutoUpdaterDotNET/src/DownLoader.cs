/*
 * Downloads a file into a uniquely named temp file beside the target, then moves it onto the
 * target path. The target therefore appears only after a complete download. The directory is
 * created if missing, and a leftover target is deleted before the move.
 */
using System;
using System.Threading.Tasks;
using System.Net;
using System.Net.Cache;
using System.Net.NetworkInformation;
using System.IO;

namespace AutoUpdaterDotNET
{
    class DownLoader
    {
        private readonly ILogger logger;
        private readonly string targetFile;

        public DownLoader(string targetFile, ILogger logger) {
            if(string.IsNullOrWhiteSpace(targetFile)) { throw new ArgumentNullException(nameof(targetFile)); }
            this.targetFile = targetFile;
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task DownLoadAsync(Uri downloadUri) {
            if (downloadUri == null) { throw new ArgumentNullException(nameof(downloadUri)); }
            string targetPath = Path.GetDirectoryName(targetFile);
            if (!Directory.Exists(targetPath)) { Directory.CreateDirectory(targetPath); }
            // A fresh GUID name keeps this download from colliding with temp files left by earlier
            // runs.
            var tempFile = Path.Combine(targetPath, Guid.NewGuid().ToString() + ".tmp");

            // NoCacheNoStore makes each request fetch from the server rather than reuse a cached
            // package.
            using (var client = new WebClient() { CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore) })
            {
                this.logger.LoggerInfo($"DownLoader: start to Download");
                // If this throws, the exception propagates out of UpgradeAsync and the existing
                // target file is left untouched.
                await client.DownloadFileTaskAsync(downloadUri, tempFile);
                this.logger.LoggerInfo($"DownLoader: Download Upgrade finish");
            }

            // to cover the exist file (only in case crash happened)
            if (File.Exists(targetFile))
            {
                this.logger.LoggerInfo($"DownLoader: exist same name file");
                // File.Move throws when the destination exists, so the old file has to go first.
                File.Delete(targetFile);
                this.logger.LoggerInfo($"DownLoader: same name file be deleted");
            }

            this.logger.LoggerInfo($"DownLoader: start rename tempFile");
            // download to temp file
            // rename to  target file
            File.Move(tempFile, targetFile);
            this.logger.LoggerInfo($"DownLoader: rename tempFile to targetfile finish");
        }
    }
}
