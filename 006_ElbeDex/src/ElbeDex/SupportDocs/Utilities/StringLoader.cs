using System.Collections.Generic;
using System.Globalization;

namespace ElbeDex.SupportDocs.Utilities
{
    /// <summary>
    /// Display strings of the support documents in the UI language set last; a language without a table gets English.
    /// </summary>
    public static class StringLoader
    {
        private static readonly Dictionary<string, Dictionary<string, string>> Tables = new Dictionary<string, Dictionary<string, string>>
        {
            ["en"] = new Dictionary<string, string>
            {
                ["UserGuide"] = "User Guide",
                ["SafetyAndGeneralInformation"] = "Safety and General Information",
                ["EvritraLimitedWarranty"] = "Evritra Limited Warranty",
                ["StartingWindows10"] = "Starting Windows 10",
                ["ImportantProductInfo"] = "Important Product Information",
                ["CustomerReplacementGuide"] = "Customer Replaceable Units Guide",
                ["SystemNameUserGuide"] = "{0} User Guide",
                ["WarrantyTerms"] = "Warranty Terms"
            }
        };

        private static string language = "en";

        public static void SetCulture(string uiLanguage)
        {
            language = uiLanguage ?? "en";
        }

        public static string GetString(string key)
        {
            foreach (var name in new[] { language, language.Split('-')[0], "en" })
            {
                if (Tables.TryGetValue(name.ToLower(CultureInfo.InvariantCulture), out var table) && table.TryGetValue(key, out var value))
                    return value;
            }
            return key;
        }
    }
}
