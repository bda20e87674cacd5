using System.Collections.Generic;
using SupportDocumentsContract.DataTypes.GetSupportDocuments;

namespace ElbeDex.SupportDocs.Utilities
{
    public interface ISupportDocumentProvider
    {
        List<Group> GetApplicableDocuments(string preferredLanguageCode, string backupLanguageCode);
    }
}
