/*
 * Downloads the upgrade XML from the configured URI, bypassing the cache. The text is passed to
 * IValidator as a whitespace-preserving XmlDocument, and only after that check is the same string
 * deserialized into UpgradeInfo. All failures throw, and AutoUpgrade.IsLastAsync catches them.
 */
using System;
using System.IO;
using System.Net.Cache;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace AutoUpdaterDotNET
{

    class PrepareUpgrade
    {
        private readonly ILogger logger;
        private readonly IValidator validator;
        private readonly Uri uri;


        public PrepareUpgrade(Uri installUri, IValidator validator, ILogger logger)
        {
            this.uri = installUri ?? throw new ArgumentNullException(nameof(installUri));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.validator = validator ?? throw new ArgumentNullException(nameof(validator));
        }

        /// <summary>
        /// 获取最新的版本号信息
        /// return lastVersion Info
        /// support async
        /// </summary>
        /// <returns>最新的版本号</returns>
        public async Task<UpgradeInfo> GetUpgradeInfoAsync()
        {
            string xmlContent;
            using (var client = new WebClient() { CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore) })
            {
                this.logger.LoggerInfo($"PrepareUpdateInfo: start to get install.xml");
                // The whole response is kept as a string so that exactly the same text is both
                // validated and deserialized.
                xmlContent = await client.DownloadStringTaskAsync(uri);
                this.logger.LoggerInfo($"PrepareUpdateInfo: got install.xml");
            }

            // Runs before deserialization; a rejected document throws XmlException, and no
            // UpgradeInfo is produced.
            this.CertificateValidateXml(xmlContent);

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(UpgradeInfo));
            using (var stringReader = new StringReader(xmlContent))
            using (var reader = new XmlTextReader(stringReader) { XmlResolver = null })
            {
                // XmlSerializer throws when the root is not <item>. A null from "as" makes the
                // logging in IsLastAsync throw, and that call then returns false.
                UpgradeInfo update = xmlSerializer.Deserialize(reader) as UpgradeInfo;
                return update;
            }
        }

        private void CertificateValidateXml(string xmlContent)
        {
            this.logger.LoggerInfo("PrepareUpdateInfo: start to certificate validation");
            // PreserveWhitespace keeps whitespace nodes as downloaded for the validator, and a
            // null XmlResolver stops external entities or DTDs from being fetched.
            var xmlDoc = new XmlDocument() { PreserveWhitespace = true, XmlResolver = null };
            xmlDoc.LoadXml(xmlContent);
            if (!validator.IsValid(xmlDoc))
            {
                this.logger.LoggerError("PrepareUpdateInfo: certificate validation failed");
                throw new XmlException("PrepareUpdateInfo: certificate validation failed");
            }
            this.logger.LoggerInfo("PrepareUpdateInfo: certificate validation success");
            return;
        }
    }
}
