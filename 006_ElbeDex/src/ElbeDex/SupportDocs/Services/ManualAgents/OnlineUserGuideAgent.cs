/*
 * Finds a web link to an online installation and user guide. It maps the locale to a support-site
 * language code, reads this machine's type code and makes three synchronous calls to a support
 * content API in a fixed order: manuals for that machine type, details for those manuals, then the
 * localized entry of the HTML user guide. When a step finds nothing it passes null or empty on, so
 * the chain ends with no link rather than an error. Network and JSON errors are caught and logged.
 * Simplified Chinese is not searched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Evritra.Modern.Utilities.Services.Logging;
using ElbeDex.AutoLaunch.Service;
using UsageReminder.Services;
using Newtonsoft.Json;

namespace ElbeDex.SupportDocs.Services.ManualAgents
{
    public class OnlineUserGuideAgent : IOnlineUserGuideInterface
    {
        #region Constants

        private const string ChinaHandbookLink = "https://support.vendor.example/wsi/htmls/handbooklist.aspx";
        private const string ClientIdName = "ClientID";
        private const string ClientIdValue = "YOUR_CLIENT_ID";
        private const string DefaultContentBaseUrl = "https://supportapi.vendor.example/v2.5/Content?";
        private const string ContentBaseUrlSetting = "ElbeDex.SupportContentUrl";
        private const string UserGuideCatagory = "Installation and User Guide";
        private const string HtmlFileType = "HTML";
        private const string LanguageName = "Language";

        #endregion

        /// <summary>
        /// This is evaluated on every access, building a new NotificationSettingsAgent and reading
        /// the setting each time. Only a null setting falls back to the default. Query parameters
        /// are appended straight onto this base, so it must end with a separator such as '?'.
        /// </summary>
        private static string ContentBaseUrl => new NotificationSettingsAgent().GetSettings(ContentBaseUrlSetting) ?? DefaultContentBaseUrl;

        #region Method(s)

        /// <summary>
        /// Returns empty for simplified Chinese. Otherwise it returns the search result, which can
        /// be null when no guide is found. The locale mapping runs outside any try block, so its
        /// exceptions reach the caller.
        /// </summary>
        public async Task<string> GetUserGuideLinkAsync(string locale)
        {
            var result = string.Empty;
            var lc = GetLanguageCodeForOnlineSearch(locale);
            if (!lc.Equals("zh-hans")) result = await GetWWUserGuideLinkAsync(lc);
            return result;
        }

        /// <summary>
        /// Locale mapping examples: "zh-CN" or "zh-Hans-SG" give "zh-hans", "zh-TW" gives "zh", any
        /// other "zh" code such as "zh-SG" stays "en", "no-NO" gives "nb", and "sr-Latn-RS" gives
        /// "sh".
        /// </summary>
        private string GetLanguageCodeForOnlineSearch(string code)
        {
            var result = "en";
            if (code.StartsWith("zh", StringComparison.OrdinalIgnoreCase))
            {
                if (code.StartsWith("zh-hans", StringComparison.OrdinalIgnoreCase) ||
                    code.StartsWith("zh-chs", StringComparison.OrdinalIgnoreCase) ||
                    code.StartsWith("zh-cn", StringComparison.OrdinalIgnoreCase) ||
                    code.StartsWith("zh-sc", StringComparison.OrdinalIgnoreCase))
                {
                    result = "zh-hans";
                }
                else if (code.StartsWith("zh-hant", StringComparison.OrdinalIgnoreCase) ||
                         code.StartsWith("zh-cht", StringComparison.OrdinalIgnoreCase) ||
                         code.StartsWith("zh-hk", StringComparison.OrdinalIgnoreCase) ||
                         code.StartsWith("zh-tw", StringComparison.OrdinalIgnoreCase) ||
                         code.StartsWith("zh-tc", StringComparison.OrdinalIgnoreCase))
                {
                    result = "zh";
                }
            }
            else if (code.StartsWith("nb", StringComparison.OrdinalIgnoreCase) || 
                     code.StartsWith("no", StringComparison.OrdinalIgnoreCase))
            {
                result = "nb";
            }
            else if (code.Equals("pt"))
            {
                result = "pt_pt";
            }
            else if (code.StartsWith("sr-latn", StringComparison.OrdinalIgnoreCase))
            {
                result = "sh";
            }
            else
            {
                // Keeps the first two characters, so "de-DE" becomes "de". A code shorter than two
                // characters throws ArgumentOutOfRangeException.
                result = code.Substring(0, 2);
            }
            return result;
        }

        private async Task<string> GetWWUserGuideLinkAsync(string locale)
        {
            var wwUgLink = string.Empty;
            // The try covers reading the machine type and every web request, so any failure is
            // logged and the method returns an empty string.
            try
            {
                // Get Machin Type
                var mt = await GetMt();
                // The steps below must run in this order because each one uses the previous
                // result. The ServicePointManager setting is process-wide and also applies to
                // other HTTP requests in the process.
                if (!string.IsNullOrEmpty(mt))
                {
                    // Tell OS to use TLS v1.2. 
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    // Get list of manuals. 
                    var records = GetManualRecords(mt);
                    // Retrieve manual's information.
                    var manualDetails = GetManualDetails(records);
                    // Get User Guide manual id
                    var uGuideId = GetUserGuideId(manualDetails);
                    // Retrieve user guid.
                    var userGuide = GetUserGuide(locale, uGuideId);
                    // When no guide detail comes back, the null-conditional turns this into null
                    // instead of an empty string.
                    wwUgLink = userGuide?.URL;
                }
                else Logger.Log(Logger.LogSeverity.DEBUG, "Won't search for Online User Guide for empty MT.");
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.ERROR, $"OnlineUserGuideAgent.GetWWUserGuideLinkAsync failed, error message: {ex.Message}");
            }
            return wwUgLink;
        }

        /// <summary>
        /// InitializeMachineInfo must finish before Mtm is read. Only the first four characters are
        /// used, and a shorter or null Mtm throws inside the caller's try.
        /// </summary>
        private static async Task<string> GetMt()
        {
            var machineInfoProvider = new MachineRelatedInfoAgent();
            await machineInfoProvider.InitializeMachineInfo();
            return machineInfoProvider.Mtm.Substring(0, 4);
        }

        /// <summary>
        /// Accepts only entries whose FileType is HTML in any letter case and whose Categories
        /// exactly contain the user guide category. When several entries match, the last one wins,
        /// and an empty string means none matched.
        /// </summary>
        private string GetUserGuideId(List<ManualDetail> manualDetails)
        {
            var result = "";
            if (manualDetails != null && manualDetails.Count > 0)
            {
                foreach (var item in manualDetails)
                {
                    if (!string.IsNullOrEmpty(item.FileType) && item.FileType.ToUpperInvariant().Equals(HtmlFileType) &&
                        item.Categories != null && item.Categories.Length > 0 &&
                        new List<string>(item.Categories).Contains(UserGuideCatagory))
                    {
                        result = item.Id;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// With an empty id or locale no request is made and null is returned. The Language header
        /// sends the mapped code, such as "nb", so the API picks the localized entry.
        /// </summary>
        private static ManualDetail GetUserGuide(string locale, string userGuideId)
        {
            ManualDetail result = null;
            if (!string.IsNullOrEmpty(userGuideId) && !string.IsNullOrEmpty(locale))
            {
                var request = (HttpWebRequest) WebRequest.Create(ContentBaseUrl + $"ID={userGuideId}");
                request.Headers.Add(ClientIdName, ClientIdValue);
                request.Headers.Add(LanguageName, locale);
                using (var response = (HttpWebResponse) request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var json = reader.ReadToEnd();
                    result = JsonConvert.DeserializeObject<ManualDetail>(json);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds one request for all manuals. For example, ids 11 and 22 produce base +
        /// "ID=11&amp;ID=22". Null or empty records give null without a request.
        /// </summary>
        private static List<ManualDetail> GetManualDetails(List<Manual> records)
        {
            List<ManualDetail> result = null;
            if (records != null && records.Count > 0)
            {
                var apiLink = ContentBaseUrl;
                foreach (var item in records)
                {
                    apiLink += $"ID={item.Id}&";
                }
                // Removes the '&' left after the last id.
                apiLink = apiLink.TrimEnd(new[] {'&'});
                var request = (HttpWebRequest) WebRequest.Create(apiLink);
                request.Headers.Add(ClientIdName, ClientIdValue);
                using (var response = (HttpWebResponse) request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var json = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    result = JsonConvert.DeserializeObject<List<ManualDetail>>(json);
                }
            }
            return result;
        }

        private static List<Manual> GetManualRecords(string mt)
        {
            List<Manual> result = null;
            var request = (HttpWebRequest) WebRequest.Create(ContentBaseUrl + $"Product={mt}&Type=Manual");
            request.Headers.Add(ClientIdName, ClientIdValue);
            // GetResponse throws WebException for a non-success HTTP status, and the catch in
            // GetWWUserGuideLinkAsync handles it. A JSON body of null deserializes to a null list.
            using (var response = (HttpWebResponse) request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                var json = reader.ReadToEnd();
                result = JsonConvert.DeserializeObject<List<Manual>>(json);
            }
            return result;
        }

        #endregion
    }
}
