/*
 * Serializes calls into a native security-dashboard SDK through one background worker thread, with
 * a direct thread-pool path for two launch calls. The static constructor checks the SDK hash and
 * initializes the service if the registry and the executable show it is installed. It then starts
 * a worker that takes queued requests, runs the dispatch method and completes each request's
 * TaskCompletionSource. Callers go through the send method, which reuses a matching pending or
 * in-flight request instead of queueing a duplicate. The worker, the parallel path and the helpers
 * share static trust and initialization flags and a status history list, and that history text is
 * attached to failed responses.
 */
using Evritra.Modern.Utilities.Services.Logging;
using ElbeDex.SecurityCenter.Services.SecurityCenterProducts;
using ElbeDex.SecurityCenter.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using static Evritra.Modern.Utilities.Services.Logging.Logger;

namespace ElbeDex.SecurityCenter.Services
{
    public class McAfeeTaskHandler
    {
        /// <summary>
        /// Set once in the static constructor from the SDK hash check. Every native call path below
        /// depends on it, either directly or through initialization.
        /// </summary>
        private static bool sdkTrusted = false;
        private static bool registered = false;
        /// <summary>
        /// True only after a native initialize call returned S_OK. Phase 1 requests retry
        /// initialization while it is false, and phase 2 requests are skipped until it is true.
        /// </summary>
        private static bool initiallized = false;
        private static ManualResetEvent manualResetEvent = new ManualResetEvent(false);
        /// <summary>
        /// Only the worker thread started in the static constructor takes requests off this queue.
        /// The sequential path both scans it for duplicates and appends to it.
        /// </summary>
        public static EventDrivenQueue<McAfeeRequest> Queue = new EventDrivenQueue<McAfeeRequest>();

        private static Thread McAfeeThread;
        /// <summary>
        /// Holds the request the worker is executing, so a duplicate send can attach to it. It
        /// keeps pointing at the last request after completion, and the IsCompleted check then
        /// stops that request from being reused.
        /// </summary>
        private static McAfeeRequest currentProcessMessage = null;
        /// <summary>
        /// Append-only record of registration and initialization outcomes. It is joined with commas
        /// into every response's log line and becomes the error text of failed responses that have
        /// no other message.
        /// </summary>
        private static List<string> ServiceStatusHistory = new List<string>();
        private const string McAfeeDashboardRefCountRegisteryKey = @"SOFTWARE\McAfeeDashboard\RefCount";
        private const string AppId = "YOUR_APP_PACKAGE_ID";
        private static string McAfeeDashboardServiceKey = @"SOFTWARE\McAfeeDashboard";
        private static string McAfeeDashboardServiceVersion = @"Version";
        private static string MultiThreadSupportedVersion = "2.1.218.1";

        /// <summary>
        /// Runs once before the class is first used. The hash check must come first because
        /// initialization does nothing without SDK trust. If the service is not installed, the
        /// failure is only recorded, and phase 1 requests retry initialization later.
        /// </summary>
        static McAfeeTaskHandler()
        {
            sdkTrusted = McAfeeSdkNative.CheckIfSdkHashCorrect();
            
            if (IsMcAfeeDashboardServiceInstalled())
            {
                initiallized = InitializeService();
            }
            else
            {
                ServiceStatusHistory.Add(McAfeeServiceStatusEnum.InitFailForSvcNotInstalled.ToString());
                Logger.Log(LogSeverity.Information, "Won't call initialize as McAfee Dashboard Service not ready.");
            }
            // The worker handles one request at a time, so native calls taken from the queue never
            // overlap each other.
            McAfeeThread = new Thread(() =>
            {
                while (true)
                {
                    McAfeeRequest request;
                    // Passes null and 3000 to the queue's wait. A false result ends the loop,
                    // after which the native service is uninitialized.
                    if (!Queue.TryDequeue(out request, null, 3000))
                    {
                        break;
                    }

                    // Published before the native call so that a duplicate send made while the
                    // call runs can share this request's task.
                    currentProcessMessage = request;

                    McAfeeResponse result = CallMcAfeeApi(request.Type, request.param);

                    // Completes the task that was returned to every caller sharing this request.
                    request.CallAction.SetResult(result);
                }
                McAfeeSdkNative.UnInitializeService();
            });
            // Marked as background so that a running worker does not keep the process alive at
            // exit.
            McAfeeThread.IsBackground = true;
            McAfeeThread.Start();
        }

        /// <summary>
        /// Dispatches one call type to the native SDK and wraps its HRESULT and output string in a
        /// response. hr starts as E_FAIL, so any branch that skips the native call yields a failed
        /// response with an empty result string.
        /// </summary>
        private static McAfeeResponse CallMcAfeeApi(McAfeeCallType requestType, string param = "")
        {
            HRESULT hr = HRESULT.E_FAIL;
            string resultString = "";
            string errorMessage = "";
            switch (requestType)
            {
                case McAfeeCallType.GetMcAfeeProtectionStatusPhase1:
                    if (sdkTrusted)
                    {
                        hr = McAfeeSdkNative.GetMcAfeeProtectionStatusPhase1(ref resultString);
                    }
                    // Phase 1 runs even without initialization and afterwards retries
                    // initialization if the service has since appeared. A later phase 2 request
                    // can then proceed.
                    if(!initiallized && IsMcAfeeDashboardServiceInstalled())
                    {
                        initiallized = InitializeService();
                    }
                    break;

                case McAfeeCallType.GetMcAfeeProtectionStatusPhase2:
                    if (sdkTrusted && initiallized)
                    {
                        hr = McAfeeSdkNative.GetMcAfeeProtectionStatusPhase2(ref resultString);
                        // When the phase 2 output contains SVCRunning ="1" and the service is
                        // still installed, the service is initialized again and phase 2 is called
                        // a second time. The response then carries the second call's code and
                        // output.
                        if (!string.IsNullOrEmpty(resultString)
                            && resultString.Contains("SVCRunning =\"1\"")
                            && IsMcAfeeDashboardServiceInstalled())
                        {
                            initiallized = InitializeService();
                            Logger.Log(LogSeverity.Warning, $"Reinitialize when McAfee service change to not running. Service initialized? {initiallized}");

                            hr = McAfeeSdkNative.GetMcAfeeProtectionStatusPhase2(ref resultString);
                        }
                    }
                    else
                    {
                        Logger.Log(LogSeverity.Warning, $"Won't call phase 2 API for service not ready.");
                    }
                    break;

                case McAfeeCallType.OpenWssInContext:
                    // The capability check writes its own native code into hr. On a false result,
                    // hr shows whether the check itself failed or the capability was reported as
                    // unavailable.
                    if (CapabilityCheck(requestType, ref hr))
                    {
                        hr = McAfeeSdkNative.OpenWSSInContextCall(param);
                    }
                    else
                    {
                        // For example, a check that returned S_OK with a status other than "0"
                        // gives "CapabilityCheck false". A native failure gives "CapabilityCheck
                        // failed with" followed by the code.
                        errorMessage = hr != HRESULT.S_OK ? $"CapabilityCheck failed with {hr}" : "CapabilityCheck false";
                        Logger.Log(LogSeverity.Warning, $"Won't call {requestType} API for {errorMessage}.");
                    }
                    break;

                case McAfeeCallType.LaunchMcAfeeBuy:
                    if (CapabilityCheck(requestType, ref hr))
                    {
                        hr = McAfeeSdkNative.LaunchMcAfeeBuyCall();
                    }
                    else
                    {
                        errorMessage = hr != HRESULT.S_OK ? $"CapabilityCheck failed with {hr}" : "CapabilityCheck false";
                        Logger.Log(LogSeverity.Warning, $"Won't call {requestType} API for {errorMessage}.");
                    }
                    break;

                case McAfeeCallType.UnregisterMcAfeeService:
                    if (sdkTrusted)
                    {
                        // The service is uninitialized before the unregister call, and hr takes
                        // only the unregister result.
                        McAfeeSdkNative.UnInitializeService();
                        hr = McAfeeSdkNative.UnRegisterMcAfeeService();
                    }
                    else
                    {
                        Logger.Log(LogSeverity.Warning, $"Won't call UnregisterMcAfeeService API sdk not trusted.");
                    }
                    break;
                default:
                    Logger.Log(LogSeverity.Error, $"McAfeeTaskHandler unknonw task, task type: {requestType}");
                    break;
            }
            // The joined history, for example "RegisterSuccess, InitializeSuccess", is logged for
            // every call. It becomes the error message only when the call failed and no capability
            // message was set.
            string serviceStatus = string.Join(", ", ServiceStatusHistory.ToArray());
            if (hr != HRESULT.S_OK && string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = serviceStatus; 
            }
            McAfeeResponse response = new McAfeeResponse(hr, resultString, errorMessage);

            Logger.Log(LogSeverity.Information, $"McAfee Service Status: " + serviceStatus);
            return response;
        }

        /// <summary>
        /// Entry point for callers. The two launch calls run on the thread pool only when the
        /// service is installed and its version is at least the minimum. Every other case,
        /// including those calls on older or unversioned services, goes through the single worker
        /// queue.
        /// </summary>
        public static Task<McAfeeResponse> SendMcAfeeRequest(McAfeeCallType requestType, string parameter = "")
        {
            if (IsMcAfeeDashboardServiceInstalled() && IsServiceVersionMatch()
                && (requestType == McAfeeCallType.LaunchMcAfeeBuy || requestType == McAfeeCallType.OpenWssInContext))
            {
                return CallMcAfeeApiInParallel(requestType, parameter);
            }
            return CallMcAfeeApiInSequence(requestType, parameter);            
        }

        /// <summary>
        /// Runs the dispatch on a thread-pool task, so it may overlap a queued call running on the
        /// worker.
        /// </summary>
        private static Task<McAfeeResponse> CallMcAfeeApiInParallel(McAfeeCallType requestType, string parameter)
        {
            return Task.Run(() => 
            {
                return CallMcAfeeApi(requestType, parameter);
            });
        }

        /// <summary>
        /// Coalesces duplicates. It returns the task of a queued request, or of the request being
        /// executed, that has the same type and parameter and whose task is not completed.
        /// Parameters compare by string equality, so "" and null do not match.
        /// </summary>
        private static Task<McAfeeResponse> CallMcAfeeApiInSequence(McAfeeCallType requestType, string parameter)
        {
            // Searches a copied array of the queue contents rather than the live queue.
            McAfeeRequest[] array = Queue.GetQueue().ToArray();
            McAfeeRequest request = Array.Find(array, x => x.Type == requestType && x.param == parameter);
            if (request != null && request.CallAction != null && !request.CallAction.Task.IsCompleted)
            {
                Logger.Log(LogSeverity.Information, $"Use existed request for current request, type:{requestType}, parameter: {parameter}");
                return request.CallAction.Task;
            }
            else if (currentProcessMessage != null && currentProcessMessage.Type == requestType && currentProcessMessage.param == parameter 
                    && currentProcessMessage.CallAction != null && !currentProcessMessage.CallAction.Task.IsCompleted)
            {
                Logger.Log(LogSeverity.Information, $"Use processing request for current request, type:{requestType}, parameter: {parameter}");
                return currentProcessMessage.CallAction.Task;
            }

            // For a new request, the returned task completes when the worker calls SetResult with
            // the dispatch result.
            TaskCompletionSource<McAfeeResponse> taskSource = new TaskCompletionSource<McAfeeResponse>();            
            Queue.Enqueue(new McAfeeRequest() { Type = requestType, param = parameter, CallAction = taskSource});                        
            return taskSource.Task;
        }

        /// <summary>
        /// Tries to initialize; if that fails, it registers the service and tries to initialize
        /// once more. Each outcome is appended to the status history, and failures have a dash and
        /// the HRESULT appended, such as RegisterFailForInternalError-code. It returns true only
        /// when an initialize call returned S_OK, and it makes no native call without SDK trust.
        /// </summary>
        private static bool InitializeService()
        {
            bool ret = false;
            if (sdkTrusted)
            {
                HRESULT hr = McAfeeSdkNative.InitializeService();
                ret = hr == HRESULT.S_OK;
                if (!ret)
                {
                    hr = McAfeeSdkNative.RegisterMcAfeeService();
                    registered = hr == HRESULT.S_OK;
                    if (registered)
                    {
                        ServiceStatusHistory.Add(McAfeeServiceStatusEnum.RegisterSuccess.ToString());

                        hr = McAfeeSdkNative.InitializeService();
                        ret = hr == HRESULT.S_OK;
                        if (hr == HRESULT.S_OK)
                        {
                            ret = true;                            
                            ServiceStatusHistory.Add(McAfeeServiceStatusEnum.InitializeSuccess.ToString());
                        }
                        else
                        {
                            ServiceStatusHistory.Add(McAfeeServiceStatusEnum.InitFailForInternalError.ToString() + string.Format("-{0}", hr));
                        }
                    }
                    else
                    {
                        ServiceStatusHistory.Add(McAfeeServiceStatusEnum.RegisterFailForInternalError.ToString() + string.Format("-{0}", hr));
                    }
                }
                else
                {
                    ServiceStatusHistory.Add(McAfeeServiceStatusEnum.InitializeSuccess.ToString());

                    Logger.Log(LogSeverity.Information, "McAfeeSdkNative.InitializeService succeed, don't need call register API.");
                }
            }
            else
            {
                ServiceStatusHistory.Add(McAfeeServiceStatusEnum.InitFailForSdkNotTrusted.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Counts the service as installed only when the Install value under the dashboard key is
        /// the string "1" and the service executable exists under Program Files. A missing key or
        /// value returns false, and a missing key is not logged. RegistryView.Default follows the
        /// bitness of the process.
        /// </summary>
        private static bool IsMcAfeeDashboardServiceInstalled()
        {
            bool installed = false;
            using (Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default))
            {
                using (Microsoft.Win32.RegistryKey keyPath = localMachine?.OpenSubKey(McAfeeDashboardServiceKey))
                {
                    if (keyPath != null)
                    {
                        string serviceInstall = keyPath.GetValue("Install")?.ToString();

                        if (serviceInstall == "1")
                        {
                            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"McAfeeDashboard\McSecDashboardService.exe");
                            installed = File.Exists(path);
                        }
                        else
                        {
                            Logger.Log(LogSeverity.Warning, "IsMcAfeeDashboardServiceInstalled service not installed");
                        }
                    }
                }
            }
            return installed;
        }

        /// <summary>
        /// Asks the SDK for its capability XML and deserializes it. A call type is capable only
        /// when its element's status is the string "0", and types other than the two launch calls
        /// yield false. ret carries the native code out, or E_FAIL when an exception is caught, for
        /// example from malformed XML.
        /// </summary>
        private static bool CapabilityCheck(McAfeeCallType callType, ref HRESULT ret)
        {
            bool isCapable = false;
            try
            {
                string resultString = "";
                ret = McAfeeSdkNative.CapabilityCheckCall(ref resultString);

                if (ret == HRESULT.S_OK && !string.IsNullOrEmpty(resultString))
                {
                    XmlSerializer deserializer = new XmlSerializer(typeof(SecurityCenterProducts.McAfeeModels.CapabilityApi));
                    using (TextReader textReader = new StringReader(resultString))
                    {
                        SecurityCenterProducts.McAfeeModels.CapabilityApi capabilityApi = (SecurityCenterProducts.McAfeeModels.CapabilityApi)deserializer.Deserialize(textReader);


                        switch (callType)
                        {
                            case McAfeeCallType.OpenWssInContext:
                                isCapable = capabilityApi?.OpenWSSInContext?.status == "0";
                                break;
                            case McAfeeCallType.LaunchMcAfeeBuy:
                                isCapable = capabilityApi?.LaunchMcAfeeBuy?.status == "0";
                                break;
                            default:
                                break;
                        }
                    }
                    Logger.Log(LogSeverity.Information, $"McAfeeSdkNative.CapabilityCheckCall success, return value: {resultString}");
                        
                }
                else
                {
                    Logger.Log(LogSeverity.Error,
                        $"McAfeeSdkNative.CapabilityCheckCall failed, return code is: {ret}, return value: {resultString}");
                }
               
            }
            catch (Exception e)
            {
                ret = HRESULT.E_FAIL;
                Logger.Log(LogSeverity.Error, $"McAfeeSdkNative.CapabilityCheckCall exception, error message: {e.Message}");
            }

            return isCapable;
        }

        /// <summary>
        /// Reads the Version value and compares it with the minimum as System.Version. An absent or
        /// empty value is logged as a mismatch. A value that Version cannot parse throws out of
        /// this method, because no try block surrounds it.
        /// </summary>
        private static bool IsServiceVersionMatch()
        {
            bool matched = false;
            using (Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default))
            {
                using (Microsoft.Win32.RegistryKey keyPath = localMachine?.OpenSubKey(McAfeeDashboardServiceKey))
                {
                    if (keyPath != null)
                    {
                        string version = keyPath.GetValue(McAfeeDashboardServiceVersion)?.ToString();

                        if (!string.IsNullOrEmpty(version) && new Version(version) >= new Version(MultiThreadSupportedVersion))
                        {
                            matched = true;
                        }
                        else
                        {
                            Logger.Log(LogSeverity.Warning, $"IsServiceVersionMatch version not match, actual version:{version}");
                        }
                    }
                }
            }
            return matched;
        }


        /// <summary>
        /// Reports whether the RefCount key holds a non-empty value named by AppId. A registry
        /// exception is logged and yields false.
        /// </summary>
        private static bool AlreadyRegistered()
        {
            bool ret = false;
            try
            {
                using (Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default))
                {
                    Microsoft.Win32.RegistryKey refCountKey = localMachine.OpenSubKey(McAfeeDashboardRefCountRegisteryKey);
                    if (refCountKey != null)
                    {
                        string currentRef = refCountKey.GetValue(AppId)?.ToString();
                        ret = !string.IsNullOrEmpty(currentRef);
                        refCountKey.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(LogSeverity.Warning, "AlreadyRegistered failed for error: " + e.Message);
            }

            return ret;           
        }
    }

    // wrapper class of core service mcafee response
    public class McAfeeResponse
    {
        /// <summary>
        /// HRESULT of the last native call in the dispatched branch, or E_FAIL when no call was
        /// made.
        /// </summary>
        public HRESULT Status;
        public string ResultString;
        public string ErrorMessage;

        /// <summary>
        /// The two-argument form leaves ErrorMessage null. The dispatch method uses the
        /// three-argument form.
        /// </summary>
        public McAfeeResponse(HRESULT status, string resultString)
        {
            Status = status;
            ResultString = resultString;
        }

        public McAfeeResponse(HRESULT status, string resultString, string errorMessage)
        {
            Status = status;
            ResultString = resultString;
            ErrorMessage = errorMessage;
        }
    }

    /// <summary>
    /// Queue entry. The sequential path matches entries on Type and param, and CallAction is the
    /// source whose task every matching caller receives.
    /// </summary>
    public class McAfeeRequest
    {
        public McAfeeCallType Type;
        public string param;
        public TaskCompletionSource<McAfeeResponse> CallAction;

    }
}
