/*
 * Scans the Evritra and Idea manual folder and turns the PDF files it finds into document groups,
 * one group per language root. When the base folder has subfolders, each subfolder becomes its own
 * group labelled with the folder name; otherwise the base folder itself is scanned as one
 * unlabelled group. Within each group the preferred language is tried first, and the backup is
 * tried only if the preferred one yielded no recognised file. File names are matched by suffix to
 * a localized display name and a fixed sort position. Each document records whether
 * DocumentSecurityAgent reports its file as secure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElbeDex.SupportDocs.Utilities;
using SupportDocumentsContract.DataTypes.GetSupportDocuments;
using SupportDocumentsContract.DataTypes;

namespace ElbeDex.SupportDocs.Services.ManualAgents
{
    /// <summary>
    /// Provider for Evritra and Idea manuals
    /// </summary>
    public class EvritraAndIdeaManualProvider : ISupportDocumentProvider
    {
        /// <summary>
        /// Gets a list of available manuals from the preferred or backup language
        /// </summary>
        /// <param name="preferredLanguageCode">The preferred language code</param>
        /// <param name="backupLanguageCode">The backup language code</param>
        /// <returns>List of manuals from the preferred language. And if not found, from the backup language.</returns>
        public List<Group> GetApplicableDocuments(string preferredLanguageCode, string backupLanguageCode)
        {
            // Stays null when the manual folder does not exist. So callers get null when nothing
            // is installed, and an empty list when the folder exists but holds no recognised PDFs.
            List<Group> documents = null;

            if (Directory.Exists(Constants.UserManualDirectories.EvritraNotebookLocation))
            {
                documents = new List<Group>();

                // Evritra Notebook legacy install creates a unique directory above the language code directory
                var directories = new List<Tuple<string,string>>();
                var manualDirectory = new DirectoryInfo(Constants.UserManualDirectories.EvritraNotebookLocation);
                if (manualDirectory != null)
                {
                    // Each immediate subfolder is recorded as a pair of full path and folder name,
                    // and the name later becomes the group label.
                    var subDirectories = manualDirectory.GetDirectories();
                    if (subDirectories != null && subDirectories.Count() > 0)
                    {
                        foreach (var subDirectory in subDirectories)
                        {
                            var tuple = new Tuple<string, string>(subDirectory.FullName, subDirectory.Name);
                            directories.Add(tuple);
                        }                        
                    }
                    else
                    {
                        // With no subfolders the base folder is scanned directly, and its group
                        // gets a null label.
                        var tuple = new Tuple<string, string>(Constants.UserManualDirectories.EvritraNotebookLocation, null);
                        directories.Add(tuple);
                    }

                    // Order matters here: the preferred code is tried before the backup. The loop
                    // below stops trying codes for a folder once any recognised PDF has been
                    // added.
                    var languageCodes = new List<string>() { preferredLanguageCode, backupLanguageCode };

                    foreach (var directory in directories)
                    {
                        // When Item1 is a rooted path, Path.Combine returns it unchanged, so in
                        // the subfolder case this resolves to the subfolder's full path.
                        var languageRoot = new DirectoryInfo(Path.Combine(Constants.UserManualDirectories.EvritraNotebookLocation, directory.Item1));
                        if (languageRoot != null)
                        {
                            var group = new Group() { Label = directory.Item2, DocumentList = new List<Document>() };

                            // Reset for every folder, so one folder can fall back to the backup
                            // language while another uses the preferred one.
                            var foundDesiredLanguage = false;
                            foreach (var languageCode in languageCodes)
                            {
                                if (!foundDesiredLanguage)
                                {
                                    // Evritra family and Idea use full language tags, but not for all documents
                                    // Find all pdf documents with the known language code
                                    var brandLanguageCode = GetEvritraAndIdeaBrandLanguageCode(languageCode);
                                    // The pattern matches every PDF whose name starts with the
                                    // brand code. For example, "de-DE*.pdf" matches both
                                    // "de-DE.pdf" and "de-DE_GEL.pdf", and the name checks below
                                    // decide which files are kept.
                                    var localPdfs = languageRoot.GetFiles(brandLanguageCode + "*.pdf");

                                    if (localPdfs != null)
                                    {
                                        foreach (var localPdf in localPdfs)
                                        {
                                            var parsedDocType = true;
                                            var fileOrder = 0;
                                            string displayName;

                                            // The file named exactly after the code, such as
                                            // "de-DE.pdf", is the main user guide and sorts first.
                                            // This exact-name test is case-sensitive, unlike the
                                            // suffix tests that follow.
                                            if (localPdf.Name == brandLanguageCode + ".pdf")
                                            {
                                                displayName = StringLoader.GetString("UserGuide");
                                                fileOrder = 1;
                                            }
                                            else if (localPdf.Name.EndsWith("GEL.pdf", StringComparison.OrdinalIgnoreCase))
                                            {
                                                displayName = StringLoader.GetString("SafetyAndGeneralInformation");
                                                fileOrder = 2;
                                            }
                                            else if (localPdf.Name.EndsWith("LLW.pdf", StringComparison.OrdinalIgnoreCase))
                                            {
                                                displayName = StringLoader.GetString("EvritraLimitedWarranty");
                                                fileOrder = 3;
                                            }
                                            else if (localPdf.Name.EndsWith("Win10QSG.pdf", StringComparison.OrdinalIgnoreCase))
                                            {
                                                displayName = StringLoader.GetString("StartingWindows10");
                                                fileOrder = 4;
                                            }
                                            else if (localPdf.Name.EndsWith("IPIG.pdf", StringComparison.OrdinalIgnoreCase))
                                            {
                                                displayName = StringLoader.GetString("ImportantProductInfo");
                                                fileOrder = 5;
                                            }
                                            else if (localPdf.Name.EndsWith("CRU.pdf", StringComparison.OrdinalIgnoreCase))
                                            {
                                                displayName = StringLoader.GetString("CustomerReplacementGuide");
                                                fileOrder = 6;
                                            }
                                            else
                                            {
                                                // Unrecognised PDFs are skipped and do not count as
                                                // finding the language. A folder holding only such
                                                // files therefore still falls through to the backup
                                                // code.
                                                parsedDocType = false;
                                                displayName = string.Empty;
                                            }

                                            if (parsedDocType)
                                            {
                                                var isSecure = false;
                                                // Only the Secure status sets IsProtected; any other
                                                // status leaves it false.
                                                if (DocumentSecurityAgent.IsFileSecure(localPdf.FullName) == SecurityStatus.Secure)
                                                {
                                                    isSecure = true;
                                                }

                                                var document = new Document()
                                                {
                                                    DisplayName = displayName,
                                                    Language = languageCode,
                                                    Order = fileOrder,
                                                    FileList = new List<SupportDocumentsContract.DataTypes.GetSupportDocuments.File>()
                                                    {
                                                        new SupportDocumentsContract.DataTypes.GetSupportDocuments.File()
                                                        {
                                                            IsProtected = isSecure,
                                                            LaunchFile = localPdf.FullName
                                                        }
                                                    }
                                                };

                                                group.DocumentList.Add(document);
                                                // The flag is set inside the file loop, so the
                                                // remaining files of the same language are still
                                                // added, but the backup language is not scanned
                                                // afterwards.
                                                foundDesiredLanguage = true;
                                            }
                                        }
                                    }
                                }
                            }

                            // Folders without recognised documents produce no group. Kept groups
                            // are sorted by fileOrder, from 1 for the user guide through 6 for the
                            // replacement guide.
                            if (group.DocumentList.Count > 0)
                            {
                                group.DocumentList.Sort(delegate (Document item1, Document item2)
                                {
                                    return item1.Order.CompareTo(item2.Order);
                                });

                                documents.Add(group);
                            }
                        }
                    }
                }
            }

            return documents;
        }

        /// <summary>
        /// This method doesn't take into account variations such as 'nn-ns'
        /// </summary>
        /// <param name="code">Language code to convert</param>
        /// <returns>Language code used by the Evritra and Idea document file names</returns>
        private string GetEvritraAndIdeaBrandLanguageCode(string code)
        {
            // Maps a UI language tag to the prefix used in the brand's PDF names. Chinese and
            // Portuguese keep region forms. "zh-hant-hk" is tested before "zh-hant", so
            // "zh-Hant-HK" gives "zh-HK" while "zh-Hant-TW" gives "zh-TW". Every other tag is cut
            // to two letters and given a default region, so "fr-CA" becomes "fr" and then "fr-FR".
            if (code.StartsWith("zh", StringComparison.OrdinalIgnoreCase))
            {
                // Evritra and Idea family uses the full two character code with multiple variations for Chinese
                if (code.StartsWith("zh-hans", StringComparison.OrdinalIgnoreCase))
                {
                    // Chinese simplified
                    code = "zh-CN";
                }
                else if (code.StartsWith("zh-hant-hk", StringComparison.OrdinalIgnoreCase))
                {
                    // Chinese traditional (hong kong)
                    code = "zh-HK";
                }
                else if (code.StartsWith("zh-hant", StringComparison.OrdinalIgnoreCase))
                {
                    // Chinese tradtional
                    code = "zh-TW";
                }
            }
            else if (code.StartsWith("pt", StringComparison.OrdinalIgnoreCase))
            {
                // Only a tag starting with "pt-BR", in any case, keeps the Brazilian form; "pt",
                // "pt-AO" and every other Portuguese tag map to "pt-PT".
                if (code.StartsWith("pt-BR", StringComparison.OrdinalIgnoreCase))
                {
                    code = "pt-BR";
                }
                else
                {
                    // All other Portuguese variants use pt-PT.
                    code = "pt-PT";
                }
            }
            else
            {
                // WarrantyMgr.exe uses a number of defaults from the regex method it uses as a default
                code = code.Substring(0, 2);

                // A tag shorter than two characters makes the Substring above throw
                // ArgumentOutOfRangeException, which nothing in this class catches. Codes not in
                // the table come back as the bare two letters, so "vi-VN" gives "vi" and only
                // files starting with "vi" match.
                switch (code)
                {
                    case "ar":
                        return "ar-SA";
                    case "bg":
                        return "bg-BG";
                    case "cs":
                        return "cs-CZ";
                    case "da":
                        return "da-DK";
                    case "de":
                        return "de-DE";
                    case "el":
                        return "el-GR";
                    case "en":
                        return "en-US";
                    case "es":
                        return "es-ES";
                    case "fi":
                        return "fi-FI";
                    case "fr":
                        return "fr-FR";
                    case "he":
                        return "he-IL";
                    case "hr":
                        return "hr-HR";
                    case "hu":
                        return "hu-HU";
                    case "it":
                        return "it-IT";
                    case "ja":
                        return "ja-JP";
                    case "ko":
                        return "ko-KR";
                    case "nb":
                        return "nb-NO";
                    case "nl":
                        return "nl-NL";
                    case "pl":
                        return "pl-PL";
                    case "ro":
                        return "ro-RO";
                    case "ru":
                        return "ru-RU";
                    case "sk":
                        return "sk-SK";
                    case "sl":
                        return "sl-SI";
                    case "sr":
                        return "sr-CS";
                    case "sv":
                        return "sv-SE";
                    case "tr":
                        return "tr-TR";
                    case "uk":
                        return "uk-UA";
                    default:
                        return code;
                }
            }

            // Reached only from the Chinese and Portuguese branches, which assign code instead of
            // returning. A "zh" tag with no recognised script, such as "zh-SG", arrives here
            // unchanged.
            return code;
        }
    }
}
