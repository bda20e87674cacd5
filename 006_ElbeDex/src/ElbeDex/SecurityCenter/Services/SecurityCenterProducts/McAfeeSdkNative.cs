/*
 * Binds to the McAfee SDK library in the assembly's directory through cdecl P/Invoke and wraps
 * each export in a static method that logs the start, the result and the elapsed time. Strings
 * passed in are marshaled to BSTRs and freed after the call. BSTRs returned by the SDK are copied
 * into managed strings through ref parameters and then freed. Two checks examine the library file.
 * One is a trust check whose positive result is cached in a static flag. The other compares the
 * file's SHA-256 with a constant chosen by OS bitness. No order among the register, initialize and
 * status calls is enforced here.
 */
using Evritra.Modern.Utilities.Services.Logging;
using ElbeDex.SecurityCenter.Utilities;
using ElbeDex.Utilities;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ElbeDex.SecurityCenter.Services.SecurityCenterProducts
{
    public class McAfeeSdkNative
    {
        /// <summary>
        /// The library file name is used both for every DllImport and for the file path that the
        /// trust and hash checks examine.
        /// </summary>
        const string McAfeeSdkName = "McSysSecCheck.dll";
        /// <summary>
        /// Only a true result is cached, so a failed trust check runs again on the next call.
        /// </summary>
        static bool sdkTrusted = false;
        /// <summary>
        /// Marshaled to a BSTR for both registration and unregistration.
        /// </summary>
        const string AppId = "YOUR_APP_ID";
        /// <summary>
        /// Compared with == against the computed hash string, so the strings must match exactly,
        /// including letter case.
        /// </summary>
        const string SdkX64FileHash256 = "33eee69db5f0090f2a4b4a0174d414611245543196afc301f1d6ca2b901e0cf4";
        const string SdkX86FileHash256 = "1fef1b4e4efdb2603a8fa52f8b9848d411acc4f6de7fbdffd24a7297f75b1f4a";

        /// <summary>
        /// Restricts the loader's search to the directory of the calling assembly. The same file is
        /// then located by path in the trust and hash checks.
        /// </summary>
        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        [DllImport(McAfeeSdkName, EntryPoint = "GetMcAfeeProtectionStatus", CallingConvention = CallingConvention.Cdecl)]
        private static extern HRESULT GetMcAfeeProtectionStatus(ref IntPtr result);

        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        [DllImport(McAfeeSdkName, EntryPoint = "RegisterAppWithMcAfeeOEMKit", CallingConvention = CallingConvention.Cdecl)]
        private static extern HRESULT RegisterAppWithMcAfeeOEMKit(IntPtr applicationId);

        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        [DllImport(McAfeeSdkName, EntryPoint = "UnregisterAppWithMcAfeeOEMKit", CallingConvention = CallingConvention.Cdecl)]
        private static extern HRESULT UnregisterAppWithMcAfeeOEMKit(IntPtr applicationId);

        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        [DllImport(McAfeeSdkName, EntryPoint = "InitSecurityFramework", CallingConvention = CallingConvention.Cdecl)]
        private static extern HRESULT InitSecurityFramework();

        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        [DllImport(McAfeeSdkName, EntryPoint = "UninitSecurityFramework", CallingConvention = CallingConvention.Cdecl)]
        private static extern HRESULT UninitSecurityFramework();

        /// <summary>
        /// Returns two BSTRs through pointers: the protection status and a promotion statistics
        /// string that these wrappers free without reading.
        /// </summary>
        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        [DllImport(McAfeeSdkName, EntryPoint = "GetMcAfeeProtectionStatusEx", CallingConvention = CallingConvention.Cdecl)]
        private static extern HRESULT GetMcAfeeProtectionStatusEx(ref IntPtr pbstrMcAfeeProtectionStatus, ref IntPtr pbstrMcAfeePromotionStatistics);

        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        [DllImport(McAfeeSdkName, EntryPoint = "CapabilityCheck", CallingConvention = CallingConvention.Cdecl)]
        private static extern HRESULT CapabilityCheck(ref IntPtr pbstrMcAfeeSupportedAPIs);

        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        [DllImport(McAfeeSdkName, EntryPoint = "OpenWSSInContext", CallingConvention = CallingConvention.Cdecl)]
        private static extern HRESULT OpenWSSInContext(IntPtr pbstrWSSContext);

        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        [DllImport(McAfeeSdkName, EntryPoint = "LaunchMcAfeeBuy", CallingConvention = CallingConvention.Cdecl)]
        private static extern HRESULT LaunchMcAfeeBuy();
        
        /// <summary>
        /// The BSTR is freed right after the native call returns, so the SDK must not keep that
        /// pointer.
        /// </summary>
        public static HRESULT RegisterMcAfeeService()
        {
            HRESULT registerResult = HRESULT.E_FAIL;
            Logger.Log(Logger.LogSeverity.Debug, "RegisterMcAfeeService start.");
            DateTime start = DateTime.Now;

            IntPtr applicationId = Marshal.StringToBSTR(AppId);
            registerResult = RegisterAppWithMcAfeeOEMKit(applicationId);
            Marshal.FreeBSTR(applicationId);

            Logger.Log(Logger.LogSeverity.Debug, $"RegisterMcAfeeService, result: {registerResult}, Time cost: {DateTime.Now.Subtract(start)}.");
            return registerResult;
        }

        public static HRESULT InitializeService()
        {
            HRESULT initResult = HRESULT.E_FAIL;
            Logger.Log(Logger.LogSeverity.Debug, "InitializeService start.");
            DateTime start = DateTime.Now;

            initResult = InitSecurityFramework();

            Logger.Log(Logger.LogSeverity.Debug, $"InitializeService finished with result: {initResult}, Time cost: {DateTime.Now.Subtract(start)}.");
            return initResult;
        }

        public static HRESULT UnInitializeService()
        {
            HRESULT uninitResult = HRESULT.E_FAIL;
            Logger.Log(Logger.LogSeverity.Debug, "UnInitializeService start.");
            DateTime start = DateTime.Now;

            uninitResult = UninitSecurityFramework();

            Logger.Log(Logger.LogSeverity.Debug, $"UnInitializeService finished with result: {uninitResult}, Time cost: {DateTime.Now.Subtract(start)}.");
            return uninitResult;
        }

        public static HRESULT UnRegisterMcAfeeService()
        {
            HRESULT unregisterResult = HRESULT.E_FAIL;
            Logger.Log(Logger.LogSeverity.Debug, "UnRegisterMcAfeeService start.");
            DateTime start = DateTime.Now;

            string appId = AppId;
            IntPtr applicationId = Marshal.StringToBSTR(appId);
            unregisterResult = UnregisterAppWithMcAfeeOEMKit(applicationId);
            Marshal.FreeBSTR(applicationId);

            Logger.Log(Logger.LogSeverity.Debug, $"UnRegisterMcAfeeService finished with result: {unregisterResult}, Time cost: {DateTime.Now.Subtract(start)}.");
            return unregisterResult;
        }

        /// <summary>
        /// strResult is left unchanged when the SDK returns no protection pointer, so callers
        /// should pass a value they can recognize, such as null or empty. The status is returned
        /// even when it is a failure.
        /// </summary>
        public static HRESULT GetMcAfeeProtectionStatusPhase2(ref string strResult)
        {
            var status = HRESULT.E_FAIL;

            Logger.Log(Logger.LogSeverity.Debug, "SDK phase 2 start.");
            DateTime start = DateTime.Now;

            IntPtr protectionStatus = IntPtr.Zero;
            IntPtr promotionStatus = IntPtr.Zero;
            status = GetMcAfeeProtectionStatusEx(ref protectionStatus, ref promotionStatus);

            if (protectionStatus != IntPtr.Zero)
            {
                strResult = Marshal.PtrToStringBSTR(protectionStatus);
            }
            // FreeBSTR on a zero pointer does nothing, so both pointers are freed whether or not
            // the SDK filled them.
            Marshal.FreeBSTR(promotionStatus);
            Marshal.FreeBSTR(protectionStatus);

            // Logs the whole status XML at debug level.
            Logger.Log(Logger.LogSeverity.Debug, "SDK phase 2 result : " + strResult);
            Logger.Log(Logger.LogSeverity.Debug, $"SDK phase 2 finished with {status}, Time cost: {DateTime.Now.Subtract(start)}");

            return status;
        }

        /// <summary>
        /// Works like the phase 2 wrapper but with a single output BSTR. strResult changes only
        /// when the pointer is non-zero.
        /// </summary>
        public static HRESULT GetMcAfeeProtectionStatusPhase1(ref string strResult)
        {
            HRESULT status = HRESULT.E_FAIL;

            Logger.Log(Logger.LogSeverity.Debug, "SDK phase 1 start.");
            DateTime start = DateTime.Now;

            IntPtr result = IntPtr.Zero;
            status = GetMcAfeeProtectionStatus(ref result);
            if (result != IntPtr.Zero)
            {
                strResult = Marshal.PtrToStringBSTR(result);
            }
            Marshal.FreeBSTR(result);

            Logger.Log(Logger.LogSeverity.Debug, $"SDK phase 1 result : {strResult}, Time cost: {DateTime.Now.Subtract(start)}");

            return status;
        }

        public static HRESULT OpenWSSInContextCall(string contextParam)
        {
            HRESULT status = HRESULT.E_FAIL;

            Logger.Log(Logger.LogSeverity.Debug, "OpenWSSInContextCall start.");
            DateTime start = DateTime.Now;

            // Null becomes an empty string, so a valid BSTR is always passed and never a null
            // pointer.
            if (string.IsNullOrEmpty(contextParam))
            {
                contextParam = "";
            }

            IntPtr param = Marshal.StringToBSTR(contextParam);
            status = OpenWSSInContext(param);
            Marshal.FreeBSTR(param);

            Logger.Log(Logger.LogSeverity.Debug, $"OpenWSSInContextCall finished with {status}, Time cost: {DateTime.Now.Subtract(start)}");
            return status;
        }

        public static HRESULT LaunchMcAfeeBuyCall()
        {
            HRESULT status = HRESULT.E_FAIL;

            Logger.Log(Logger.LogSeverity.Debug, "LaunchMcAfeeBuyCall start.");
            DateTime start = DateTime.Now;

            status = LaunchMcAfeeBuy();
            Logger.Log(Logger.LogSeverity.Debug, $"LaunchMcAfeeBuyCall finished with {status}, Time cost: {DateTime.Now.Subtract(start)}");
            return status;
        }

        /// <summary>
        /// Unlike the status wrappers, this one reads the output only on S_OK. Any other status
        /// leaves strResult unchanged, and the pointer is freed either way.
        /// </summary>
        public static HRESULT CapabilityCheckCall(ref string strResult)
        {
            Logger.Log(Logger.LogSeverity.Debug, "CapabilityCheck start.");
            DateTime start = DateTime.Now;

            IntPtr result = IntPtr.Zero;

            var status = CapabilityCheck(ref result);
            if (status == HRESULT.S_OK)
            {
                strResult = Marshal.PtrToStringBSTR(result);
            }
            
            Marshal.FreeBSTR(result);

            Logger.Log(Logger.LogSeverity.Debug, $"CapabilityCheck finished with return code {status}, Time cost: {DateTime.Now.Subtract(start)}");
            return status;
        }

        /// <summary>
        /// The result is cached only while true. For example, a false first result triggers a full
        /// check on the second call, while a true one returns immediately afterwards.
        /// </summary>
        public static bool CheckIfSdkTrusted()
        {
            if (sdkTrusted == true)
            {
                return sdkTrusted;
            }

            Logger.Log(Logger.LogSeverity.Debug, "CheckIfSdkTrusted start.");
            DateTime start = DateTime.Now;

            //Get dll file path
            string path = Assembly.GetExecutingAssembly().Location;
            // Builds the path of the library next to the executing assembly, matching the
            // AssemblyDirectory search used for loading.
            string dllPath = Path.Combine(Path.GetDirectoryName(path), McAfeeSdkName);
            // CVHelper decides trust for this path, and its result is stored unchanged.
            bool trusted = CVHelper.CheckIfTrusted(dllPath);

            sdkTrusted = trusted;

            Logger.Log(Logger.LogSeverity.Debug, $"CheckIfSdkTrusted finish. Result: {trusted}. Time cost: {DateTime.Now.Subtract(start)}");

            return trusted;
        }

        /// <summary>
        /// Hashes the library file on every call, with no caching.
        /// </summary>
        public static bool CheckIfSdkHashCorrect()
        {
            bool correct = false;

            DateTime start = DateTime.Now;
            string path = Assembly.GetExecutingAssembly().Location;
            string dllPath = Path.Combine(Path.GetDirectoryName(path), McAfeeSdkName);
            string shaStr = HashCalculator.GetSha256OfFile(dllPath);
            // The expected hash follows the operating system's bitness as reported by
            // Environment.Is64BitOperatingSystem.
            string expectSha = Environment.Is64BitOperatingSystem ? SdkX64FileHash256 : SdkX86FileHash256;

            correct = shaStr == expectSha;
            Logger.Log(Logger.LogSeverity.Debug, $"CheckIfSdkHashCorrect result: {correct}, expect: {expectSha}, received: {shaStr}");
            Logger.Log(Logger.LogSeverity.Debug, $"CheckIfSdkHashCorrect finished, time cost: {DateTime.Now.Subtract(start)}");

            return correct;
        }
    }
}
