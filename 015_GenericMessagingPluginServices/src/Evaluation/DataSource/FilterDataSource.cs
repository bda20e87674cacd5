namespace GenericMessagingPlugin.Services.Evaluation.DataSource
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using GenericMessagingPlugin.Services.Repositories.Transaction;
    using GenericMessagingPlugin.Shared;

    using Evritra.VantageService.Utilities.Jsonlogic.Model;
    using Evritra.VantageService.Utilities.LogUtil;
    using Evritra.VantageService.Utilities.SerializeUtil;

    using Newtonsoft.Json;

    internal class SelfSelectConfig : Serialization<SelfSelectConfig>
    {
        [JsonProperty("customtags")]
        public string CustomTags { get; set; }

        [JsonProperty("segment")]
        public string Segment { get; set; }

        [JsonProperty("smbRole")]
        public string SmbRole { get; set; }
    }

    internal class SelfSelectAgent
    {
        private static readonly SelfSelectAgent Instance = new SelfSelectAgent();
        private readonly ITextFileReader _fileReader;
        private SelfSelectConfig _cachedConfig;
        private string _lastCfgFilePath = string.Empty;

        private SelfSelectAgent()
        {
            _fileReader = new TextFileReader();
        }

        public static SelfSelectAgent GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Read config info to get customtags from local app path.
        /// </summary>
        /// <returns>Customtags, segment, smbrole.</returns>
        public SelfSelectConfig GetConfig()
        {
            try
            {
                var filePath = GetConfigFilePath();
                if (!_lastCfgFilePath.Equals(filePath))
                {
                    var fileContent = _fileReader.ReadAllText(filePath);
                    _cachedConfig = SelfSelectConfig.FromJson(fileContent);
                    _lastCfgFilePath = filePath;
                }
            }
            catch (Exception err)
            {
                _cachedConfig = new SelfSelectConfig();
                Logger.Warn($"Exception while GetConfig. ErrMsg: {err.Message}");
            }

            return _cachedConfig;
        }
        
        private string GetConfigFilePath()
        {
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evritra", "Vantage", "SystemData", "SelfSelect", "selfselect.config");
        }
    }
    /// <summary>
    /// The FilterDataSource.
    /// </summary>
    public class FilterDataSource: DefaultFilterData
    {
        private readonly SelfSelectAgent _selfSelectAgent;

        /// <summary>
        /// Initializes a new instance of the FilterDataSource class.
        /// </summary>
        public FilterDataSource()
        {
            _selfSelectAgent = SelfSelectAgent.GetInstance();
        }

        /// <summary>
        /// SmbRole.
        /// </summary>
        /// <value>Smb Role value.</value>
        public string SmbRole
        {
            get
            {
                return _selfSelectAgent.GetConfig().SmbRole;
            }
        }

        /// <summary>
        /// Segment.
        /// </summary>
        /// <value>Segment value.</value>
        public string Segment
        {
            get
            {
                return _selfSelectAgent.GetConfig().Segment;
            }
        }

        /// <summary>
        /// CustomTags.
        /// </summary>
        /// <value>CustomTags value.</value>
        public string[] CustomTags
        {
            get
            {
                return _selfSelectAgent.GetConfig().CustomTags?.Split(',');
            }
        }

        /// <summary>
        /// Gets or sets Message History.
        /// </summary>
        /// <value>Message Actions History.</value>
        public IEnumerable<TransactionItem> MessageHistory { get; set; }

        /// <summary>
        /// Gets or sets OobeDateTime.
        /// </summary>
        /// <value>The OOBE Date.</value>
        public DateTimeOffset OobeDateTime { get; set; }

        /// <summary>
        /// Gets or sets MessageCreateDate.
        /// </summary>
        /// <value>The Message Create Date.</value>
        public string MessageCreateDate { get; set; }

        /// <summary>
        /// Gets or sets Message TransactionAgent.
        /// </summary>
        /// <value>The Message Transaction Agent.</value>
        public IMessageTransactionAgent TransactionAgent { get; set; }
    }
}
