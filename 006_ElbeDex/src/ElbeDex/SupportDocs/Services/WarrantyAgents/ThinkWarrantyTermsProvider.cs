using System;
using System.Collections.Generic;
using System.IO;
using ElbeDex.SupportDocs.Utilities;
using Evritra.Modern.Utilities.Services.Logging;
using SupportDocumentsContract.DataTypes.GetSupportDocuments;

namespace ElbeDex.SupportDocs.Services.WarrantyAgents
{
    /// <summary>
    /// Provider for warranty terms
    /// </summary>
    public class ThinkWarrantyTermsProvider : ISupportDocumentProvider
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ThinkWarrantyTermsProvider()
        {
        }

        /// <summary>
        /// Gets a list of applicable warranty terms
        /// </summary>
        /// <param name="preferredLanguageCode">The preferred language code</param>
        /// <param name="backupLanguageCode">The backup language code</param>
        /// <returns>List of warranty term documents from the preferred language code and, if not found, from the backup language code</returns>
        public List<Group> GetApplicableDocuments(string preferredLanguageCode, string backupLanguageCode)
        {
            List<Group> documents = null;

            try
            {
                var languageCodes = new List<string>() { preferredLanguageCode, backupLanguageCode };
                foreach (var languageCode in languageCodes)
                {
                    if (documents == null)
                    {
                        // Each language has a Warranty.xml file for the warranty terms content
                        // Under each Warranty.xml is a path to the content for corresponding language
                        // To get the warranty terms we must first find the language code folder that has a Warranty.xml file
                        var warrantyLanguageCodes = GetWarrantyLanguageCodes(languageCode);
                        foreach (var code in warrantyLanguageCodes)
                        {
                            if (documents == null)
                            {
                                // Search known locations for the Warranty.xml file
                                var warrantyFile = Path.Combine(code, Constants.WarrantyLocations.WarrantyFileName);
                                foreach (var path in Constants.WarrantyLocations.AllWarrantyDirectories)
                                {
                                    if (documents == null)
                                    {
                                        var warrantyDirectory = Path.Combine(path, warrantyFile);
                                        var warrantyFileInfo = new FileInfo(warrantyDirectory);
                                        if (warrantyFileInfo != null && warrantyFileInfo.Exists)
                                        {
                                            var isSecure = false;
                                            if (DocumentSecurityAgent.IsFileSecure(warrantyFileInfo.FullName) == SecurityStatus.Secure)
                                            {
                                                isSecure = true;
                                            }

                                            // The logic below ignores the content of the warranty.xml file and instead hard-codes the expected file types
                                            var warrantyTermTitle = StringLoader.GetString("WarrantyTerms");
                                            documents = new List<Group>()
                                            {
                                                new Group()
                                                {
                                                    // There is only one group for warranty documents
                                                    Label = warrantyTermTitle,
                                                    DocumentList = new List<Document>()
                                                    {
                                                        new Document()
                                                        {
                                                            // There is only one document
                                                            DisplayName = warrantyTermTitle,
                                                            Language = languageCode,
                                                            Order = 1,
                                                            FileList = new List<SupportDocumentsContract.DataTypes.GetSupportDocuments.File>()
                                                            {
                                                                // There is only one file
                                                                new SupportDocumentsContract.DataTypes.GetSupportDocuments.File()
                                                                {
                                                                    IsProtected = isSecure,
                                                                    Label = warrantyTermTitle,
                                                                    LaunchFile = warrantyFileInfo.FullName
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            };
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Log(Logger.LogSeverity.Warning, "Unable to load warranty terms", exception);
            }

            return documents;
        }

        /// <summary>
        /// Decodes the prioritized warranty language codes
        /// </summary>
        /// <param name="code">Language code for which to find warranty folders</param>
        /// <returns>List of prioritized warranty language codes</returns>
        private List<string> GetWarrantyLanguageCodes(string code)
        {
            var languageCodes = new List<string>();

            // WarrantyMgr.exe uses a number of rules to look for the warranty document
            if (code.StartsWith("zh", StringComparison.OrdinalIgnoreCase))
            {
                if (code.StartsWith("zh-hans", StringComparison.OrdinalIgnoreCase) ||
                    code.StartsWith("zh-chs", StringComparison.OrdinalIgnoreCase) ||
                    code.StartsWith("zh-cn", StringComparison.OrdinalIgnoreCase))
                {
                    // Chinese simplified
                    languageCodes.Add("zh-CHS");
                }
                else if (code.StartsWith("zh-hant", StringComparison.OrdinalIgnoreCase) ||
                         code.StartsWith("zh-cht", StringComparison.OrdinalIgnoreCase) ||
                         code.StartsWith("zh-hk", StringComparison.OrdinalIgnoreCase) ||
                         code.StartsWith("zh-tw", StringComparison.OrdinalIgnoreCase))
                {
                    // Chinese tradtional
                    languageCodes.Add("zh-CHT");
                }
            }
            else if (code.StartsWith("nb", StringComparison.OrdinalIgnoreCase))
            {
                // Norwegian
                languageCodes.Add("no");
                languageCodes.Add("nb");
            }
            else
            {
                // Select the first two letters of the desired language code
                languageCodes.Add(code.Substring(0, 2));
            }

            return languageCodes;
        }
    }
}
