using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElbeDex.SupportDocs.Utilities;
using SupportDocumentsContract.DataTypes.GetSupportDocuments;

namespace ElbeDex.SupportDocs.Services.ManualAgents
{
    /// <summary>
    /// Provider for the manuals of Windows 10 machines: the PDFs in the language folder (full tag, else its
    /// first two letters) under the Windows 10 manual folder.
    /// </summary>
    public class Windows10ManualProvider : ISupportDocumentProvider
    {
        public List<Group> GetApplicableDocuments(string preferredLanguageCode, string backupLanguageCode)
        {
            foreach (var languageCode in new[] { preferredLanguageCode, backupLanguageCode })
            {
                foreach (var folder in new[] { languageCode, languageCode.Split('-')[0] })
                {
                    var directory = new DirectoryInfo(Path.Combine(Constants.UserManualDirectories.Windows10Location, folder));
                    var pdfs = directory.Exists ? directory.GetFiles("*.pdf").OrderBy(f => f.Name).ToList() : new List<FileInfo>();
                    if (pdfs.Count == 0)
                        continue;

                    var documents = pdfs.Select((pdf, index) => new Document
                    {
                        DisplayName = Path.GetFileNameWithoutExtension(pdf.Name),
                        Language = languageCode,
                        Order = index + 1,
                        FileList = new List<SupportDocumentsContract.DataTypes.GetSupportDocuments.File>
                        {
                            new SupportDocumentsContract.DataTypes.GetSupportDocuments.File
                            {
                                IsProtected = DocumentSecurityAgent.IsFileSecure(pdf.FullName) == SecurityStatus.Secure,
                                LaunchFile = pdf.FullName
                            }
                        }
                    }).ToList();
                    return new List<Group> { new Group { Label = StringLoader.GetString("UserGuide"), DocumentList = documents } };
                }
            }

            return null;
        }
    }
}
