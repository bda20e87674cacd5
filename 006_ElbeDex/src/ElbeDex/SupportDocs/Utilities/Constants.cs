using System;
using System.Collections.Generic;
using System.IO;

namespace ElbeDex.SupportDocs.Utilities
{
    /// <summary>
    /// Where the support documents are installed: folders under the machine's ProgramData folder.
    /// </summary>
    public static class Constants
    {
        private static string ProgramData => Environment.GetEnvironmentVariable("ProgramData")
            ?? Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        public static class UserManualDirectories
        {
            public static string EvritraNotebookLocation => Path.Combine(ProgramData, "Evritra", "UserManuals");

            public static string LegacyThinkLocation => Path.Combine(ProgramData, "Evritra", "UserGuides");

            public static string Windows10Location => Path.Combine(ProgramData, "Evritra", "Windows10Manuals");

            public static IEnumerable<string> AllManualDirectories => new[] { EvritraNotebookLocation, LegacyThinkLocation, Windows10Location };
        }

        public static class WarrantyLocations
        {
            public const string WarrantyFileName = "Warranty.xml";

            public static IEnumerable<string> AllWarrantyDirectories => new[] { Path.Combine(ProgramData, "Evritra", "Warranty") };
        }
    }
}
