/*
 * Queries McAfee protection status and forwards McAfee actions as McAfeeTaskHandler requests,
 * through one lazily created shared instance. A status lookup first tries the phase 2 request. It
 * keeps that XML only when it deserializes and lists both the vso and mpf products, and otherwise
 * falls back to the phase 1 request, whose parsed XML is accepted as is. Both paths deserialize
 * with XmlSerializer and yield null on any failure. Action methods turn the response status into a
 * bool that is true only for S_OK.
 */
using System;
using System.Threading.Tasks;
using ElbeDex.SecurityCenter.Services.SecurityCenterProducts.McAfeeModels;
using ElbeDex.Utilities;
using Evritra.Modern.Utilities.Services.Logging;
using System.Collections.Concurrent;
using ElbeDex.SecurityCenter.Utilities;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

namespace ElbeDex.SecurityCenter.Services.SecurityCenterProducts
{
    public class McAfeeAgent
    {
        /// <summary>
        /// Lazy runs the private constructor once, on the first GetInstance call, and in its
        /// default mode only one thread can create the value.
        /// </summary>
        private static Lazy<McAfeeAgent> instance = new Lazy<McAfeeAgent>(() => new McAfeeAgent());
        /// <summary>
        /// Public comma-separated list that each status query sets through
        /// GetAdditionalCapabilities.
        /// </summary>
        public string Capabilities = string.Empty;
        private McAfeeAgent() { }
        
        public static McAfeeAgent GetInstance()
        {
            return instance.Value;
        }

        /// <summary>
        /// Returns null when both phases fail. Phase 2 counts as failed on a failed call, an empty
        /// result, XML that won't parse, or a missing vso or mpf entry.
        /// </summary>
        public async Task<McAfeeProtectionStatus> GetMcAfeeProductStatusAsync()
        {
            McAfeeProtectionStatus mcAfeeStatus = null;

            mcAfeeStatus = await GetMcAfeeStatusFromPhase2Async();
            if (mcAfeeStatus == null)
            {
                //if phase2 failed, fallback to phase1.
                mcAfeeStatus = await GetMcAfeeStatusFromPhase1Async();

                //connon not get api version when using phase 1, so clear "fake" capability (phase 2 supports, but phase 1 dont).
                Capabilities = string.Empty;
                Logger.Log(Logger.LogSeverity.Info, "McAfee phase 2 failed, call phase 1 instead.");
            }

            // Runs after either phase and sets Capabilities to the fixed list. It does not read
            // its argument, so a null status here is fine.
            GetAdditionalCapabilities(mcAfeeStatus);

            return mcAfeeStatus;
        }

        public async Task<bool> UnRegisterMcAfeeServiceAsync()
        {
            bool unRegistered = false;
            var result = await McAfeeTaskHandler.SendMcAfeeRequest(McAfeeCallType.UnregisterMcAfeeService, "");
            // Only S_OK counts as success, so S_FALSE and every failure code give false.
            unRegistered = result.Status == HRESULT.S_OK;

            return unRegistered;
        }

        public async Task<bool> OpenWSSContext(string param)
        {
            bool operationSucceed = false;
            var result = await McAfeeTaskHandler.SendMcAfeeRequest(McAfeeCallType.OpenWssInContext, param);
            
            return operationSucceed = result.Status == HRESULT.S_OK;
        }

        public async Task<bool> LaunchMcAfeeBuyAsync()
        {
            McAfeeResponse response = await McAfeeTaskHandler.SendMcAfeeRequest(McAfeeCallType.LaunchMcAfeeBuy, "");
            // Records the call type, the status text and the error message in metrics before
            // returning false.
            if (response.Status != HRESULT.S_OK)
            {
                MetricCollection.McAfeeCallFailed(McAfeeCallType.LaunchMcAfeeBuy.ToString(), response.Status.ToString(), response.ErrorMessage);
                return false;
            }
            return true;

        }

        private void GetAdditionalCapabilities(McAfeeProtectionStatus mcStatus)
        {
            Capabilities = "LaunchMcAfeeBuy,OpenWSSInContext";
        }

        /// <summary>
        /// Expects a "wss" prefix followed by a dotted version. For example, "wss16.0.12" gives
        /// 16.0.12 and passes, while "wss16.0.9" gives build 9, which is below 12, so it fails. A
        /// null, empty or unprefixed string gives false.
        /// </summary>
        public bool IsPhase2SupportedVersion(string version)
        {
            bool support = false;

            if (!string.IsNullOrEmpty(version) && version.StartsWith("wss"))
            {
                string pureVersion = version.Substring(3, version.Length - 3);
                // If the text after the prefix is not a valid version, the Version constructor
                // throws, and this method does not catch it.
                Version versionObj = new Version(pureVersion);

                // it "16.0.12" support phase 2 per mcafee sdk doc
                support = versionObj >= new Version("16.0.12");
            }

            return support;
        }

        private async Task<McAfeeProtectionStatus> GetMcAfeeStatusFromPhase2Async()
        {
            McAfeeProtectionStatus result = null;
            McAfeeResponse response = await McAfeeTaskHandler.SendMcAfeeRequest(McAfeeCallType.GetMcAfeeProtectionStatusPhase2, "");

            // The XML is parsed only for a successful call with a non-empty result. Otherwise null
            // is returned, which sends the caller to phase 1.
            if (response.Status == HRESULT.S_OK && !String.IsNullOrEmpty(response.ResultString))
            {
                McAfeeProtectionStatus mcAfeeStatus = DeserializeMcAfeeStr(response.ResultString);

                // If Phase 2 API returns a valid response then use that for McAfee
                // If it doesnt, then the McAfee SDK/Phase was initalised correctly but the PC is out of subscription, in which case
                // the backend ping to McAfeee will also fail and returns invalid data, so fallback to the Phase 1 response from WMI 
                // (the Vantage is still protected by MCAfeee gateway until subscription expierecs). It is concluded after a discussion with 
                // McAfeee and accepted solution by McAfee to fall back to the UI status is flikering
                if (IsValidPhase2Response(mcAfeeStatus))
                {
                    result = mcAfeeStatus;
                }
                else
                {
                    Logger.Log(Logger.LogSeverity.Info, "GetMcAfeeStatusFromPhase2Async failed for McAfee result not included antivirus and firewall info or product id not exist.");
                }
            }

            return result;
        }

        private bool IsValidPhase2Response(McAfeeProtectionStatus mcAfeeStatus)
        {
            int validProductCount = 0;
            // A null status, a missing application status or a missing item array each count as
            // invalid.
            if (mcAfeeStatus?.McAfeeApplicationStatus?.Items == null)
            {
                return false;
            }

            foreach (MProductDetails product in mcAfeeStatus.McAfeeApplicationStatus.Items)
            {
                if (!String.IsNullOrEmpty(product.ProductId))
                {
                    //VSO for Antivirus and MPF for Firewall
                    if (product.ProductId.ToLowerInvariant().Equals("vso") ||
                        product.ProductId.ToLowerInvariant().Equals("mpf"))
                    {
                        validProductCount++;
                    }
                }
            }
            // The vso and mpf ids match regardless of case. One entry of each gives 2 and passes,
            // while a third matching entry makes the count 3 and fails.
            return validProductCount == 2;
        }

        /// <summary>
        /// Checks nothing beyond a successful call and a successful parse.
        /// </summary>
        private async Task<McAfeeProtectionStatus> GetMcAfeeStatusFromPhase1Async()
        {
            McAfeeProtectionStatus mcAfeeStatus = null;
            McAfeeResponse response = await McAfeeTaskHandler.SendMcAfeeRequest(McAfeeCallType.GetMcAfeeProtectionStatusPhase1, "");

            if (response.Status == HRESULT.S_OK && !String.IsNullOrEmpty(response.ResultString))
            {
                mcAfeeStatus = DeserializeMcAfeeStr(response.ResultString);
            }

            return mcAfeeStatus;
        }

        /// <summary>
        /// Any exception, such as malformed XML, is logged with its message and gives null, so
        /// callers treat it like a failed call.
        /// </summary>
        private McAfeeProtectionStatus DeserializeMcAfeeStr(string mcAfeeStr)
        {
            McAfeeProtectionStatus mcAfeeStatus = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(McAfeeProtectionStatus));
                using (TextReader reader = new StringReader(mcAfeeStr))
                {
                    mcAfeeStatus = (McAfeeProtectionStatus)serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "DeserializeMcAfeeStr failed, error message: " + ex.Message + ".");
            }
                       
            return mcAfeeStatus;
        }
    }
}
