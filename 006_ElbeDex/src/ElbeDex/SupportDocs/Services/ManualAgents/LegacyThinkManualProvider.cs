/*
 * Finds the user guides of legacy Think machines by reading a per-language XML index under the
 * legacy Think install folder. It returns them as a single group labelled with the localized
 * "UserGuide" string. The preferred language is tried first, and the backup is read only if the
 * preferred index yields no guide whose PDF exists on disk. The index is read as a stream: each
 * guide element starts a Document, its name text gives the display name and its path text gives
 * the PDF, and the guide is kept at its end tag only if a file was attached. Returns null when
 * neither language produced a guide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ElbeDex.SupportDocs.Utilities;
using Evritra.Modern.Utilities.Services.Logging;
using SupportDocumentsContract.DataTypes.GetSupportDocuments;

namespace ElbeDex.SupportDocs.Services.ManualAgents
{
    /// <summary>
    /// Provider for legacy Think machines with multiple user guides
    /// </summary>
    public class LegacyThinkManualProvider : ISupportDocumentProvider
    {
        /// <summary>
        /// Gets a list of available manuals for legacy Think machines from the preferred or backup language
        /// </summary>
        /// <param name="preferredLanguageCode">The preferred language code</param>
        /// <param name="backupLanguageCode">The backup language code</param>
        /// <returns>List of manuals from the preferred language. And if not found, from the backup language.</returns>
        public List<Group> GetApplicableDocuments(string preferredLanguageCode, string backupLanguageCode)
        {
            List<Group> documents = null;
            // Tried in this order. The flag below stays false until a guide with an existing file
            // is accepted; once it is true, the remaining codes are skipped.
            var languageCodes = new List<string>() { preferredLanguageCode, backupLanguageCode };
            var foundDesiredLanguage = false;

            foreach (var languageCode in languageCodes)
            {
                if (!foundDesiredLanguage)
                {
                    try
                    {
                        // Legacy think user guides use up to two letters exh es-mx,zh-hk, etc.
                        var thinkLanguageCode = GetThinkBrandLanguageCode(languageCode);
                        // The index is the file EvritraUserGuide.xml in a code-named folder under
                        // "menu" in the legacy Think location; for "es-MX" that folder is "es".
                        var index = Path.Combine(Constants.UserManualDirectories.LegacyThinkLocation, "menu", thinkLanguageCode, "EvritraUserGuide.xml");
                        // When no "pt-br" index exists, Brazilian Portuguese falls back to the
                        // plain "pt" folder; no other code has such a fallback.
                        if (!System.IO.File.Exists(index) && thinkLanguageCode.ToLower().Equals("pt-br"))
                        {
                            index = Path.Combine(Constants.UserManualDirectories.LegacyThinkLocation, "menu", "pt", "EvritraUserGuide.xml");
                        }
                        // A missing file throws FileNotFoundException, which the first handler
                        // below swallows without logging so the next language is tried. A missing
                        // folder raises DirectoryNotFoundException instead, which the second
                        // handler logs before moving on.
                        var manualIndex = System.IO.File.ReadAllText(index);

                        if (!string.IsNullOrWhiteSpace(manualIndex))
                        {
                            // A fresh list for each language, so guides from the two indexes are
                            // never mixed. Before parsing, each "&p" in the raw text is rewritten
                            // to "&amp;", so XmlReader reads an escaped ampersand there instead of
                            // the start of an entity reference.
                            var userGuides = new List<Document>();

                            // Clean up the xml
                            manualIndex = manualIndex.Replace("&p", "&amp;");

                            // The LegacyThink manual index requires a unique parser
                            using (var reader = XmlReader.Create(new StringReader(manualIndex)))
                            {
                                // Holds the name of the latest start element and is not cleared at
                                // end tags. Text nodes are interpreted by this name, so path and
                                // name values must be the direct text of those elements.
                                var currentElement = string.Empty;
                                // The guide being built. It is null outside a guide element, which
                                // is how the text handlers detect path or name text that appears
                                // before any guide start.
                                Document guide = null;

                                while (reader.Read())
                                {
                                    switch (reader.NodeType)
                                    {
                                        case XmlNodeType.Element:
                                            currentElement = reader.Name;
                                            // Names are compared through ToLower, so "Guide" and
                                            // "GUIDE" both start a new Document. A repeated start
                                            // tag replaces an unfinished guide.
                                            if(reader.Name.ToLower() == "guide")
                                            {
                                                guide = new Document();
                                            }
                                            break;
                                        case XmlNodeType.Text:
                                            if (currentElement.ToLower() == "path")
                                            {
                                                if (guide != null)
                                                {
                                                    var filePath = reader.Value;
                                                    var index2 = filePath.IndexOf(".pdf");
                                                    if (index2 > 0)
                                                    {
                                                        // The trimmed path is treated as relative to the
                                                        // legacy Think folder.
                                                        var documentPath = Path.Combine(Constants.UserManualDirectories.LegacyThinkLocation, filePath.Substring(0, index2 + 4));
                                                        var file = new FileInfo(documentPath);
                                                        // A guide whose PDF is missing gets no FileList and
                                                        // is dropped at its end tag.
                                                        if (file.Exists)
                                                        {
                                                            var isSecure = false;
                                                            if (DocumentSecurityAgent.IsFileSecure(file.FullName) == SecurityStatus.Secure)
                                                            {
                                                                isSecure = true;
                                                            }

                                                            // Language records the requested tag, not the folder
                                                            // code it was mapped to.
                                                            guide.Language = languageCode;
                                                            guide.FileList = new List<SupportDocumentsContract.DataTypes.GetSupportDocuments.File>
                                                            {
                                                                new SupportDocumentsContract.DataTypes.GetSupportDocuments.File
                                                                {
                                                                    IsProtected = isSecure,
                                                                    LaunchFile = file.FullName
                                                                }
                                                            };
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    Logger.Log(Logger.LogSeverity.Warning, "Malformed XML. Tried to read in file path prematurely.");
                                                }
                                            }
                                            else if (currentElement.ToLower() == "name")
                                            {
                                                if (guide != null)
                                                {
                                                    var guideNameFormat = StringLoader.GetString("SystemNameUserGuide");
                                                    // The guide name is placed into the localized
                                                    // "SystemNameUserGuide" format only if that resource
                                                    // contains "{0}". Otherwise DisplayName stays empty,
                                                    // and the end tag fills in the generic "UserGuide"
                                                    // text.
                                                    if (!string.IsNullOrWhiteSpace(guideNameFormat) && guideNameFormat.Contains("{0}"))
                                                    {
                                                        guide.DisplayName = guideNameFormat.Replace("{0}", reader.Value);
                                                    }
                                                }
                                                else
                                                {
                                                    Logger.Log(Logger.LogSeverity.Warning, "Malformed XML. Tried to read in guide name prematurely.");
                                                }
                                            }
                                            break;
                                        case XmlNodeType.EndElement:
                                            if (reader.Name.ToLower() == "guide")
                                            {
                                                if (guide != null)
                                                {
                                                    if (string.IsNullOrWhiteSpace(guide.DisplayName))
                                                    {
                                                        guide.DisplayName = StringLoader.GetString("UserGuide");
                                                    }

                                                    // Only here does a guide count toward finding the
                                                    // language.
                                                    if (guide.FileList != null && guide.FileList.Count > 0)
                                                    {
                                                        userGuides.Add(guide);
                                                        foundDesiredLanguage = true;
                                                    }

                                                    // Cleared so a later stray path or name cannot
                                                    // change this guide and is logged as premature
                                                    // instead.
                                                    guide = null;
                                                }
                                                else
                                                {
                                                    Logger.Log(Logger.LogSeverity.Warning, "Malformed XML. Empty guide object.");
                                                }
                                            }
                                            break;
                                    }
                                }
                            }

                            // The group is built only when at least one guide was accepted.
                            if (foundDesiredLanguage)
                            {
                                documents = new List<Group>()
                                {
                                    new Group()
                                    {
                                        Label = StringLoader.GetString("UserGuide"),
                                        DocumentList = userGuides
                                    }
                                };
                            }
                        }
                    }
                    catch (FileNotFoundException) { }
                    catch (Exception exception)
                    {
                        Logger.Log(Logger.LogSeverity.Information, "The user guide was not found on the system in the installed directory.",
                            exception);
                    }
                }
            }

            return documents;
        }

        /// <summary>
        /// This method doesn't take into account variations such as 'nn-ns'
        /// </summary>
        /// <param name="code">Language code to convert</param>
        /// <returns>Language code used by the legacy Think user guide folders</returns>
        private string GetThinkBrandLanguageCode(string code)
        {
            // Maps a UI tag to the legacy Think folder name. Simplified Chinese tags become
            // "zh-CHS", and traditional ones, including Hong Kong and Taiwan, become "zh-CHT".
            // "nb" becomes "no", "pt-BR" becomes lower-case "pt-br", and everything else is cut to
            // two letters, so "es-MX" becomes "es". A "zh" tag matching none of the listed
            // prefixes, such as "zh-SG", is returned unchanged, and a tag shorter than two
            // characters makes Substring throw.
            if (code.StartsWith("zh", StringComparison.OrdinalIgnoreCase))
            {
                // Legacy think uses the full two character code for Chinese
                if (code.StartsWith("zh-hans", StringComparison.OrdinalIgnoreCase) ||
                    code.StartsWith("zh-chs", StringComparison.OrdinalIgnoreCase) ||
                    code.StartsWith("zh-cn", StringComparison.OrdinalIgnoreCase))
                {
                    // Chinese simplified
                    code = "zh-CHS";
                }
                else if (code.StartsWith("zh-hant", StringComparison.OrdinalIgnoreCase) ||
                         code.StartsWith("zh-cht", StringComparison.OrdinalIgnoreCase) ||
                         code.StartsWith("zh-hk", StringComparison.OrdinalIgnoreCase) ||
                         code.StartsWith("zh-tw", StringComparison.OrdinalIgnoreCase))
                {
                    // Chinese tradtional
                    code = "zh-CHT";
                }
            }
            else if (code.StartsWith("nb", StringComparison.OrdinalIgnoreCase))
            {
                // Norwegian
                code = "no";
            }
            else if (code.StartsWith("pt-br", StringComparison.OrdinalIgnoreCase))
            {
                // Legacy Think has pt-br and pt
                code = "pt-br";
            }
            else
            {
                // All other languages use two letters
                code = code.Substring(0, 2);
            }

            return code;
        }
    }
}
