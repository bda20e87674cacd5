using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElbeDex.Utilities;
using SupportDocumentsContract.DataTypes;
using SupportDocumentsContract.DataTypes.GetSupportDocuments;

namespace ElbeDex.SupportDocs.Utilities
{
    public enum SecurityStatus
    {
        Secure,
        NotSecure
    }

    /// <summary>
    /// Which support documents may be listed and launched: existing files of the request's kind (PDF manuals for
    /// help, the warranty file for warranty) inside the folders where that kind is installed. A document is
    /// secure when it carries a valid signature of a trusted publisher.
    /// </summary>
    public static class DocumentSecurityAgent
    {
        public static SecurityStatus IsFileSecure(string path)
        {
            return CVHelper.CheckIfTrusted(path) ? SecurityStatus.Secure : SecurityStatus.NotSecure;
        }

        public static Tuple<bool, string> IsFileAllowedToBeLaunched(FileInfo file, RequestType requestType)
        {
            if (file == null || !file.Exists)
                return Tuple.Create(false, "Document did not launch. File does not exist.");

            var isWarranty = requestType == RequestType.Warranty;
            var directories = isWarranty ? Constants.WarrantyLocations.AllWarrantyDirectories : Constants.UserManualDirectories.AllManualDirectories;
            var path = Path.GetFullPath(file.FullName);
            if (!directories.Any(directory => path.StartsWith(Path.GetFullPath(directory) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)))
                return Tuple.Create(false, "Document did not launch. File is outside the support document folders.");

            var rightKind = isWarranty
                ? string.Equals(file.Name, Constants.WarrantyLocations.WarrantyFileName, StringComparison.OrdinalIgnoreCase)
                : string.Equals(file.Extension, ".pdf", StringComparison.OrdinalIgnoreCase);
            if (!rightKind)
                return Tuple.Create(false, $"Document did not launch. File is not a {requestType} document.");

            return Tuple.Create(true, string.Empty);
        }

        public static Tuple<List<Group>, string> EnforceSecurityRules(List<Group> groups, RequestType requestType)
        {
            var withheld = 0;
            var allowedGroups = new List<Group>();
            foreach (var group in groups.Where(g => g?.DocumentList != null))
            {
                foreach (var document in group.DocumentList.Where(d => d?.FileList != null))
                {
                    var allowed = document.FileList.Where(f => IsFileAllowedToBeLaunched(string.IsNullOrEmpty(f?.LaunchFile) ? null : new FileInfo(f.LaunchFile), requestType).Item1).ToList();
                    withheld += document.FileList.Count - allowed.Count;
                    document.FileList = allowed;
                }
                group.DocumentList = group.DocumentList.Where(d => d?.FileList != null && d.FileList.Count > 0).ToList();
                if (group.DocumentList.Count > 0)
                    allowedGroups.Add(group);
            }

            return Tuple.Create(allowedGroups, withheld > 0 ? $"{withheld} document file(s) withheld by the security rules." : string.Empty);
        }
    }
}
