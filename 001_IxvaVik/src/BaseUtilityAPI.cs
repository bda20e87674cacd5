/*
 * Wraps a native keyboard utility library behind static methods that each return a
 * BaseUtilErrorCode. Each wrapper reads the library path from the default value of a services
 * registry key and expands it from 8.3 short form with GetLongPathName. It then checks that the
 * file exists and asks GetBaseUtilityAPIAddress for a delegate to one named export. That helper
 * checks the file's signature and loads it on first use into the shared static DLL_HANDLE. After a
 * native call returns, the wrapper frees the library and zeroes the handle, so the next call
 * checks and loads the file again. The VOIP methods instead call VoipDllDepends directly, and
 * Dispose releases any handle still held.
 */
using System;
using System.Text;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.CertificateValidation;
using Evritra.RuntimeFullPathDllImport;




namespace IxvaVik
{
    /// <summary>
    /// Holds no instance state. Every member except Dispose is static, and Dispose acts on the same
    /// static handle, so disposing any instance frees a library loaded through any of the static
    /// methods.
    /// </summary>
    class BaseUtilityAPI : IDisposable
    {
        /// <summary>
        /// Module handle of the loaded native library, shared by every static method and by
        /// Dispose. Zero means nothing is loaded. GetBaseUtilityAPIAddress fills it, and each
        /// wrapper frees and zeroes it once its native call has returned. It is therefore nonzero
        /// mainly between a load and that release.
        /// </summary>
        static private IntPtr DLL_HANDLE = System.IntPtr.Zero;

        /// <summary>
        /// Registry.GetValue takes a full key name whose first segment selects the root hive, so
        /// this prefix selects the local machine hive for every read below.
        /// </summary>
        private const string REG_LOCAL_MACHINE_ROOT = @"HKEY_LOCAL_MACHINE\";
        /// <summary>
        /// Key that holds the install paths. Its default (unnamed) value, read by passing
        /// string.Empty as the value name, is the path of the main utility library, possibly in 8.3
        /// short form.
        /// </summary>
        private const string REG_BASEUTIL_DLL_PATH_REG = @"SYSTEM\CurrentControlSet\Services\TPHKLOAD\Settings";
        /// <summary>
        /// Named value under the same key that holds the path of the application selection dialog
        /// library; GetAppSelDlgInstallPath reads it.
        /// </summary>
        private const string REG_BASEUTIL_APPSELDLG_DLL_PATH_NAME = "AppSelDlg";
        /// <summary>
        /// Named value under the same key that holds the path of the VOIP interface library;
        /// GetVOIPDllPath reads it.
        /// </summary>
        private const string REG_BASEUTIL_VOIP_DLL_PATH_NAME = "VoipDll";
       
        /// <summary>
        /// Export names handed to GetProcAddress, which matches them exactly and case-sensitively
        /// against the library's export table. Any mismatch makes the wrapper return
        /// DLL_METHOD_NOT_FOUND.
        /// </summary>
        private const string BASEUTILAPI_CAPABILITY = "GetFunctionCapability";
        private const string BASEUTILAPI_GETFNSTATE = "GetFnState";
        private const string BASEUTILAPI_SELECTPRIMARYFUNCTION = "SelectPrimaryFunction";
        private const string BASEUTILAPI_ENABLEFNSTICKKEY = "EnableFnSticky";
        private const string BASEUTILAPI_LOCKFNLOCK = "LockFnLock";
        private const string BASEUTILAPI_RESTARTMACHINE = "RestartMachine";

        
         
        /// <summary>
        /// The export named here and the delegate type passed beside it in each wrapper must
        /// describe the same native signature, because the marshaler trusts the delegate and cannot
        /// check the native side.
        /// </summary>
        private const string BASEUTILAPI_GETKBDLAYOUTOPTIONS = "GetKeyboardLayoutOptions";
        private const string BASEUTILAPI_GETKBDVERSION = "GetKeyboardVersion";
        private const string BASEUTILAPI_GETFNASCTRLSTATE = "GetFnAsCtrlState";
        private const string BASEUTILAPI_SETFNASCTRL = "SetFnAsCtrl";
        private const string BASEUTILAPI_GETFNKEYLOCATION = "GetFnKeyLocation";
        private const string BASEUTILAPI_SETFNKEYLOCATION = "SetFnKeyLocation";
        /// <summary>
        /// Used by IsExecutable. Its delegate, LFPISEXECUTABLE, marshals the file name as a wide
        /// string.
        /// </summary>
        private const string BASEUTILAPI_ISEXECUTABLE = "IsWindowsExecutable";

        // password privacy
        private const string BASEUTILAPI_GETSHADOWCONFIG = "GetShadowConfig";
        /// <summary>
        /// Called by EnablePasswordPrivacy with two independent flags, in the order the delegate
        /// declares them.
        /// </summary>
        private const string BASEUTILAPI_ENABLE_PASSWORDPRIVACY = "EnablePasswordPrivacy";
        private const string BASEUTILAPI_SETSHADOWLEVEL = "SetShadowLevel";

        private const string BASEUTIL_DLL_NAME = "rainbow.dll";

        private const string BASEUTILAPI_GETVOIPSUPPORTAPPLIST = "UT_IF_GetSupportedAppList";
        private const string BASEUTILAPI_GETVOIPSUPPORTAPPCOUNT = "UT_IF_GetSupportedAppCount";
        private const string BASEUTILAPI_GETVOIPKBDVERSION = "UT_IF_GetKeyboardVersion";
        private const string BASEUTILAPI_GETKEYBOARDVERSION = "UT_IF_GetKeyboardVersion";
        private const string BASEUTILAPI_GETVOIPUSERSELECTEDAPP = "UT_IF_GetUserSelectedApp";
        private const string BASEUTILAPI_GETVOIPALLSETTINGS = "UT_IF_GetFuncReturnValues";
        private const string BASEUTILAPI_SETVOIPUSERSELECTEDAPP = "UT_IF_SetUserSelectedApp";
        private const string VOIP_DLL_NAME = "UtilityVoipInterface.dll";

        // FN Capabilitiy
        public delegate bool LFPCAPABILTIY(ref UInt32 pCapabiltyBit);
        // Get FN state
        public delegate bool LFPGETFNSTATE(ref UInt32 pState);
        // FN Sticky
        public delegate bool LFPENABLEFNSTICKKEY(bool bEnable);
        /// <summary>
        /// None of these delegates carries an UnmanagedFunctionPointer attribute, so
        /// GetDelegateForFunctionPointer uses the platform default calling convention. A bool
        /// parameter or return maps to a four-byte Win32 BOOL, and each ref parameter passes a
        /// pointer to the caller's variable.
        /// </summary>
        public delegate bool LFPLOCKFNLOCK(bool bLock);
        /// <summary>
        /// Takes no arguments. RestartMachine reports only whether this export returned true.
        /// </summary>
        public delegate bool LFPRESTARTMACHINE();
        // Get Keyboard Layout Options
        public delegate bool LFPGETKBDLAYOUTOPTIONS(ref UInt32 pOptions);
        // Get Key Board Version
        public delegate bool LFPGETKBDVERSION(ref UInt32 pVersion);
        // Get FN as CTRL State
        public delegate bool LFPGETFNASCTRLSTATE(ref UInt32 pState);
        // Set FN as CTRL
        public delegate bool LFPSETFNASCTRL(UInt32 pValue);
        // Get FN Key Location
        public delegate bool LFPGETFNKEYLOCATION(ref bool bSwapped);
        // Set FN Key Location
        public delegate bool LFPSETFNKEYLOCATION(bool bSwap, ref bool bReboot);
        // Select primary function
        public delegate bool LFPSELECTPRIMARYFUNCTION(bool bEnable, ref bool bReboot);
        // Get primary function
        public delegate bool LFPGETPRIMARYFUNCTION(ref bool bEnable);
        // Get Shadow password
        public delegate bool LFPGETSHADOWCONFIG(ref UInt32 pConfig);
        // Enable Password privacy
        public delegate bool LFPENABLEPASSWORDPRIVACY(bool bWindowsPwd, bool bApplicationPwd);
        // Set shadow level
        public delegate bool LFPSETSHADOWLEVEL(UInt32 level);
        /// <summary>
        /// MarshalAs LPWStr passes the managed string as a pointer to a null-terminated UTF-16
        /// buffer that lives only for the duration of the call.
        /// </summary>
        public delegate bool LFPISEXECUTABLE([MarshalAs(UnmanagedType.LPWStr)] string fileName);

        // Get VOIP Supported App Count
        public delegate bool LFPGEVOIPAPPCOUNT(ref UInt32 pCount);
        // Get VOIP Supported App list
        public delegate bool LFPGEVOIPSUPPORTAPPLIST(ref VoipInfo[] pVOIPSettings);
        // Get VOIP Keboard Version
        public delegate bool LFPGEVOIPVERSION(ref UInt32 pVersion);
        //Get VOIP Selected App
        public delegate bool LFPGEVOISELECTEDAPP(ref UInt32 pSelectedApp);

        #region Common
        /// <summary>
        /// Common function to get address of unmanaged API method
        /// </summary>
        private static Delegate GetBaseUtilityAPIAddress(string strDLL, string strAPI, Type type)
        {
            IntPtr IPTR;

            // Signature check and load happen only when no handle is held. If one is already held,
            // both steps are skipped and strAPI is looked up in the library that handle refers to,
            // whatever strDLL names.
            if (DLL_HANDLE == IntPtr.Zero)
            {
                // A file whose trust status is anything other than VALID is never loaded, so none
                // of its code runs. Null is returned, which every caller reports as
                // DLL_METHOD_NOT_FOUND.
                if (FileValidator.GetTrustStatus(strDLL) != TrustStatus.VALID)
                {
                    Logger.Log(Logger.LogSeverity.Warn, "Certificate validation failed - " + strDLL);
                    return null;
                }

                // strDLL is the full long path built by the caller, so LoadLibrary opens that
                // exact file rather than searching directories for a bare name.
                DLL_HANDLE = NativeMethods.LoadLibrary(strDLL);

                // Read straight after the load attempt, before the null check, and logged at
                // warning level on every attempt, successful loads included. A warning here next
                // to a successful load is therefore expected.
                int errorCode = Marshal.GetLastWin32Error();
                Logger.Log(Logger.LogSeverity.Warn, "GetBaseUtilityAPIAddress GetLastWin32Error - " + errorCode);
                                

                // A failed load leaves DLL_HANDLE at zero, so the next call repeats both the
                // signature check and the load.
                if (DLL_HANDLE == IntPtr.Zero)
                {
                    Logger.Log(Logger.LogSeverity.Warn, "Failed to load " + strDLL);
                    return null;
                }
            }

            // Looks the export up by name in whichever library DLL_HANDLE currently holds.
            IPTR = NativeMethods.GetProcAddress(DLL_HANDLE, strAPI);
            // On a missing export null is returned, and the loaded module is freed and DLL_HANDLE zeroed.
            if (IPTR == IntPtr.Zero)
            {
                Logger.Log(Logger.LogSeverity.Warn, "Failed to locate method " + DLL_HANDLE.ToString());
                NativeMethods.FreeLibrary(DLL_HANDLE);
                DLL_HANDLE = IntPtr.Zero;
                return null;
            }

            // Logged after every successful lookup, including lookups that reused a handle loaded
            // by an earlier call.
            Logger.Log(Logger.LogSeverity.Info, "DLL Load successful : " + strDLL);

            // type must be a delegate type. Each wrapper passes typeof of the same delegate it
            // casts the returned Delegate to, so the cast succeeds.
            return Marshal.GetDelegateForFunctionPointer(IPTR, type);
        }


        /// <summary>
        /// Get the Rainbow Dll install directory
        /// </summary>
        public static BaseUtilErrorCode GetRainbowDllInstallDirectory(ref string strInstallDir)
        {
            // Stays SUCCESS unless the registry value is missing. In that case strInstallDir keeps
            // whatever the caller passed in.
            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;
            // 255-character buffer for GetLongPathName; its Capacity is passed as the buffer size.
            StringBuilder retVal = new StringBuilder(255);
            string path = string.Empty;

            // Passing string.Empty as the value name reads the key's default value. GetValue
            // returns null when the key is absent and the empty default when the value is absent;
            // IsNullOrEmpty catches both.
            string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG, string.Empty, string.Empty);
            if (String.IsNullOrEmpty(dllShortPath))
            {
                nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
            }
            else
            {
                // GetLongPathName returns 0 on failure. The short path is then inserted at the
                // front, so the steps that follow use the registry text as it was stored. On
                // success the builder holds the expanded long form.
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                strInstallDir = Path.GetDirectoryName(retVal.ToString()) + @"\";
            }

            Logger.Log(Logger.LogSeverity.Info, "Returned " + nRet.ToString());
            return nRet;

        }

        /// <summary>
        /// Reads the AppSelDlg value and returns the full expanded path of that file, not its
        /// directory. The file's existence is not checked, and strInstallPath is left untouched
        /// when the value is missing or empty.
        /// </summary>
        public static BaseUtilErrorCode GetAppSelDlgInstallPath(ref string strInstallPath)
        {
            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;
            StringBuilder retVal = new StringBuilder(255);
            

            // Named-value read: a null result (key absent) and an empty one (value absent) both
            // end as REGISTRY_PATH_NOT_FOUND.
            string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG,
                REG_BASEUTIL_APPSELDLG_DLL_PATH_NAME, string.Empty);
            if (String.IsNullOrEmpty(dllShortPath))
            {
                nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
            }
            else
            {
                // Same short-to-long expansion as in GetRainbowDllInstallDirectory, falling back
                // to the registry text when GetLongPathName returns 0.
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                strInstallPath = retVal.ToString();
               
            }

            Logger.Log(Logger.LogSeverity.Info, "Returned " + nRet.ToString());
            return nRet;
        }

        /// <summary>
        /// Answers only whether the file named by the key's default value exists after expansion.
        /// It neither checks the signature nor loads the file.
        /// </summary>
        public static bool IsBaseUtilityDLLExist()
        {
            StringBuilder retVal = new StringBuilder(255);

            string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG, 
                                                          string.Empty, string.Empty);
            // An empty or missing value still ends as false: GetLongPathName fails, the insert
            // adds nothing, and File.Exists of an empty string returns false.
            if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
            {
                retVal.Insert(0, dllShortPath);
            }
            string strDllPath = retVal.ToString();
            if (System.IO.File.Exists(strDllPath))
            {
                return true;
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Warn, "No Base Utility DLL present, Please check Base Utility driver installed.");
                return false;
            }
        }

        #endregion // Common

        /// <summary>
        /// Base Utility methods
        /// </summary>
        #region Base util methods
        /// <summary>
        /// Check FN function capability
        /// </summary>
        /// <param name="bCapability">[out] Capability flag</param>
        /// <returns>Error Code</returns>
        public static BaseUtilErrorCode GetFunctionCapability(ref bool bCapability)
        {

            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            // Starts at zero, so if the native call never writes it, the capability bit reads as
            // clear.
            UInt32 pFuncCapability = 0;
            // Any exception from the lookup, the load, the delegate cast or the native call
            // becomes DLL_EXCEPTION. The goto statements jump from inside the try to the Exit
            // label after the catch, which C# allows.
            try
            {
                StringBuilder retVal = new StringBuilder(255);

                string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG, 
                                                                          string.Empty, string.Empty);
                // A null or empty default value stops here, before any file or library work.
                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillity registry path is not found or empty in registry");
                    nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                    goto Exit;
                }
                // On a 0 return the raw registry text becomes the path, so an unexpandable short
                // path is still tried as it stands.
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                string strDllPath = retVal.ToString();

                // Checked before GetBaseUtilityAPIAddress so that a missing file gets its own
                // DLL_NOT_FOUND code instead of the DLL_METHOD_NOT_FOUND that a null delegate
                // produces.
                if (!System.IO.File.Exists(strDllPath))
                {
                    nRet = BaseUtilErrorCode.DLL_NOT_FOUND;
                    Logger.Log(Logger.LogSeverity.Warn, "No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }

                // Null comes back for three causes: a failed signature check, a failed load or a
                // missing export. All three map to DLL_METHOD_NOT_FOUND; only the log written by
                // GetBaseUtilityAPIAddress tells them apart.
                LFPCAPABILTIY GetFnFunctionCapability = (LFPCAPABILTIY)GetBaseUtilityAPIAddress(strDllPath, BASEUTILAPI_CAPABILITY, typeof(LFPCAPABILTIY));
                if (null == GetFnFunctionCapability)
                {
                    nRet = BaseUtilErrorCode.DLL_METHOD_NOT_FOUND;
                    goto Exit;
                }

                // The native return value is kept apart from the output, because the capability
                // bit is read from pFuncCapability whatever the call returned.
                bool bReturnValue = GetFnFunctionCapability(ref pFuncCapability);
                // Only the bit with mask 4 is consulted. Example: a mask of 6 (binary 110) gives 6
                // & 4 = 4, so true; a mask of 3 (binary 011) gives 0, so false. All other bits are
                // ignored.
                if ((pFuncCapability & 4u) == 4u)
                {
                    bCapability = true;
                }
                else
                {
                    bCapability = false;
                }
                // The result code depends only on the native return value, while bCapability is
                // set in both branches. A FAILED result can therefore arrive together with a flag
                // derived from whatever pFuncCapability held.
                if (bReturnValue)
                {
                    nRet = BaseUtilErrorCode.SUCCESS;
                }
                else
                {
                    nRet = BaseUtilErrorCode.FAILED;
                }

                // Frees the library once the native call has returned and zeroes the shared
                // handle. The next wrapper call therefore repeats the signature check and loads
                // the file again, so the module stays mapped only for one operation at a time.
                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                // Any managed exception raised in the block, such as a marshaling or cast error,
                // ends here as DLL_EXCEPTION.
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
        // Every path, including the early gotos, logs the final code here before returning it.
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "Returned " + nRet.ToString());
            return nRet;
        }

        /// <summary>
        /// Get FN status
        /// </summary>
        /// <param name="state">[out] FN state</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode GetFunctionState(ref UInt32 state)
        {

            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            try
            {
                StringBuilder retVal = new StringBuilder(255);

                string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG,
                                                                          string.Empty, string.Empty);
                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillity registry path is not found or empty in registry");
                    nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                    goto Exit;
                }
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                string strDllPath = retVal.ToString();

                if (!System.IO.File.Exists(strDllPath))
                {
                    nRet = BaseUtilErrorCode.DLL_NOT_FOUND;
                    Logger.Log(Logger.LogSeverity.Warn, "No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }

                // Same path lookup, existence check and delegate fetch as GetFunctionCapability,
                // here for the GetFnState export.
                LFPGETFNSTATE GetState = (LFPGETFNSTATE)GetBaseUtilityAPIAddress(strDllPath, BASEUTILAPI_GETFNSTATE, typeof(LFPGETFNSTATE));
                if (null == GetState)
                {
                    nRet = BaseUtilErrorCode.DLL_METHOD_NOT_FOUND;
                    goto Exit;
                }

                // The native call writes straight into the caller's state variable through the
                // ref. The value is logged in decimal before the result is judged, so a FAILED
                // call still logs whatever the variable holds.
                bool bReturnValue = GetState(ref state);
                Logger.Log(Logger.LogSeverity.Info, String.Format("BaseUtilityInterface GetFunctionState - {0}", state));
                if (bReturnValue)
                {
                    nRet = BaseUtilErrorCode.SUCCESS;
                }
                else
                {
                    nRet = BaseUtilErrorCode.FAILED;
                }

                // Unloads after the call as every wrapper does, so repeated polling of the state
                // reloads and re-checks the library each time.
                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "Returned " + nRet.ToString());
            return nRet;
        }

        /// <summary>
        /// Checks for executable file.
        /// </summary>
        /// <param name="fileName">Full path to file name.</param>
        /// <returns>Error code.</returns>
        public static BaseUtilErrorCode IsExecutable(String fileName)
        {
            BaseUtilErrorCode errorCode = BaseUtilErrorCode.SUCCESS;
            try
            {
                StringBuilder retVal = new StringBuilder(255);

                // Same default-value read as the other wrappers; IsExecutable differs only in what
                // it forwards and how the answer is read.
                string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG, string.Empty, string.Empty);
                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillity registry path is not found or empty in registry");
                    errorCode = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                    goto Exit;
                }

                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }

                string dllLongPath = retVal.ToString();
                if (!System.IO.File.Exists(dllLongPath))
                {
                    errorCode = BaseUtilErrorCode.DLL_NOT_FOUND;
                    Logger.Log(Logger.LogSeverity.Warn, "No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }

                // Looks up IsWindowsExecutable in the base library. fileName is forwarded
                // unchanged and reaches the native side as a UTF-16 pointer.
                LFPISEXECUTABLE getState = (LFPISEXECUTABLE)GetBaseUtilityAPIAddress(dllLongPath, BASEUTILAPI_ISEXECUTABLE, typeof(LFPISEXECUTABLE));
                if (null == getState)
                {
                    errorCode = BaseUtilErrorCode.DLL_METHOD_NOT_FOUND;
                    goto Exit;
                }

                // SUCCESS means the export returned true for this file and FAILED means it
                // returned false. FAILED here is a negative answer rather than an error, and
                // callers tell it apart from the lookup codes such as DLL_NOT_FOUND.
                if (getState(fileName))
                {
                    errorCode = BaseUtilErrorCode.SUCCESS;
                }
                else
                {
                    errorCode = BaseUtilErrorCode.FAILED;
                }

                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                errorCode = BaseUtilErrorCode.DLL_EXCEPTION;
            }
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "Returned " + errorCode.ToString());
            return errorCode;
        }

        /// <summary>
        /// Get FN Layout Options
        /// </summary>
        /// <param name="options">[out] keybaord layout options</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode GetKeyboardLayoutOptions(ref UInt32 options)
        {

            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            try
            {
                StringBuilder retVal = new StringBuilder(255);

                string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG,
                                                                          string.Empty, string.Empty);
                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillity registry path is not found or empty in registry");
                    nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                    goto Exit;
                }
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                string strDllPath = retVal.ToString();

                if (!System.IO.File.Exists(strDllPath))
                {
                    nRet = BaseUtilErrorCode.DLL_NOT_FOUND;
                    Logger.Log(Logger.LogSeverity.Warn, "No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }

                // Fetches GetKeyboardLayoutOptions. options is filled through the ref pointer and
                // returned even when the code is FAILED, holding whatever the native side wrote or
                // else the caller's value.
                LFPGETKBDLAYOUTOPTIONS GetKeybaordLayoutOptions = (LFPGETKBDLAYOUTOPTIONS)GetBaseUtilityAPIAddress(strDllPath, BASEUTILAPI_GETKBDLAYOUTOPTIONS, typeof(LFPGETKBDLAYOUTOPTIONS));
                if (null == GetKeybaordLayoutOptions)
                {
                    nRet = BaseUtilErrorCode.DLL_METHOD_NOT_FOUND;
                    goto Exit;
                }

                // Unlike GetFunctionState, no value is logged here; only the final code appears in
                // the log.
                if (GetKeybaordLayoutOptions(ref options))
                {
                    nRet = BaseUtilErrorCode.SUCCESS;
                }
                else
                {
                    nRet = BaseUtilErrorCode.FAILED;
                }

                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "Returned " + nRet.ToString());
            return nRet;
        }        

        /// <summary>
        /// Get Keaboard Version
        /// </summary>
        /// <param name="version">[out] Keyboard version</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode GetKeyboardVersion(ref UInt32 version)
        {

            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            try
            {
                StringBuilder retVal = new StringBuilder(255);

                string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG, 
                                                                          string.Empty, string.Empty);
                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillity registry path is not found or empty in registry");
                    nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                    goto Exit;
                }
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                string strDllPath = retVal.ToString();

                if (!System.IO.File.Exists(strDllPath))
                {
                    nRet = BaseUtilErrorCode.DLL_NOT_FOUND;
                    Logger.Log(Logger.LogSeverity.Warn, "No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }

                // Same pattern for the GetKeyboardVersion export of the base library.
                // GetVOIPKBDVersion reads a version through VoipDllDepends instead and does not
                // pass through here.
                LFPGETKBDVERSION GetKeybaordVersion = (LFPGETKBDVERSION)GetBaseUtilityAPIAddress(strDllPath, BASEUTILAPI_GETKBDVERSION, typeof(LFPGETKBDVERSION));
                if (null == GetKeybaordVersion)
                {
                    nRet = BaseUtilErrorCode.DLL_METHOD_NOT_FOUND;
                    goto Exit;
                }

                // The version is logged from the ref value before the return value is checked, so
                // the log shows it even when the call failed.
                bool bReturnValue = GetKeybaordVersion(ref version);
                Logger.Log(Logger.LogSeverity.Info, String.Format("BaseUtility Interface GetKeyboardVersion {0}", version));
                if (bReturnValue)
                {
                    nRet = BaseUtilErrorCode.SUCCESS;
                }
                else
                {
                    nRet = BaseUtilErrorCode.FAILED;
                }

                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "Returned " + nRet.ToString());
            return nRet;
        }

        /// <summary>
        /// Get Fn As Crtl State 
        /// </summary>
        /// <param name="state">[out] Fn as ctrl state</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode GetFnAsCtrlState(ref UInt32 state)
        {
            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            try
            {
                // The banner marks the start of this operation in the log. The steps that follow
                // match GetFunctionState, with log lines tagged by method name.
                Logger.Log(Logger.LogSeverity.Info, "=================================== BaseUtillityInterface -- GetFnAsCtrlState Enter ===================================");
                StringBuilder retVal = new StringBuilder(255);

                string dllShortPath = (string)Registry.GetValue( REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG,
                                                                          string.Empty, string.Empty);
                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- GetFnAsCtrlState registry path is not found or empty in registry");
                    nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                    goto Exit;
                }
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                string strDllPath = retVal.ToString();

                if (!System.IO.File.Exists(strDllPath))
                {
                    nRet = BaseUtilErrorCode.DLL_NOT_FOUND;
                    Logger.Log(Logger.LogSeverity.Warn, "BaseUtillityInterface -- GetFnAsCtrlState No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }

                // Fetches GetFnAsCtrlState; the state is written into the caller's variable
                // through the ref, as in GetFunctionState.
                LFPGETFNASCTRLSTATE GetState = (LFPGETFNASCTRLSTATE)GetBaseUtilityAPIAddress(strDllPath, BASEUTILAPI_GETFNASCTRLSTATE, typeof(LFPGETFNASCTRLSTATE));
                if (null == GetState)
                {
                    nRet = BaseUtilErrorCode.DLL_METHOD_NOT_FOUND;
                    goto Exit;
                }

                if (GetState(ref state))
                {
                    nRet = BaseUtilErrorCode.SUCCESS;
                }
                else
                {
                    nRet = BaseUtilErrorCode.FAILED;
                }

                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- GetFnAsCtrlState Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- GetFnAsCtrlState Returned Error " + nRet.ToString());
            return nRet;
        }

        /// <summary>
        /// Set Fn As Ctrl
        /// </summary>
        /// <param name="value">FN as ctrl value to be configured</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode SetFnAsCtrl(UInt32 value)
        {

            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            try
            {
                // Banner for the write counterpart of GetFnAsCtrlState; the registry, existence
                // and lookup steps are identical.
                Logger.Log(Logger.LogSeverity.Info, "=================================== BaseUtillityInterface -- SetFnAsCtrl Enter ===================================");
                StringBuilder retVal = new StringBuilder(255);

                string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG,
                                                                          string.Empty, string.Empty);
                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- SetFnAsCtrl registry path is not found or empty in registry");
                    nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                    goto Exit;
                }
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                string strDllPath = retVal.ToString();

                if (!System.IO.File.Exists(strDllPath))
                {
                    nRet = BaseUtilErrorCode.DLL_NOT_FOUND;
                    Logger.Log(Logger.LogSeverity.Warn, "BaseUtillityInterface -- SetFnAsCtrl No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }

                // The local delegate has this method's own name and hides it inside the body, so
                // SetFnAsCtrl(value) below calls the native export rather than this wrapper
                // recursively.
                LFPSETFNASCTRL SetFnAsCtrl = (LFPSETFNASCTRL)GetBaseUtilityAPIAddress(strDllPath, BASEUTILAPI_SETFNASCTRL, typeof(LFPSETFNASCTRL));
                if (null == SetFnAsCtrl)
                {
                    nRet = BaseUtilErrorCode.DLL_METHOD_NOT_FOUND;
                    goto Exit;
                }

                // value is passed as a 32-bit unsigned integer. Which values the native side
                // accepts is not checked here.
                if (SetFnAsCtrl(value))
                {
                    nRet = BaseUtilErrorCode.SUCCESS;
                }
                else
                {
                    nRet = BaseUtilErrorCode.FAILED;
                }

                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- SetFnAsCtrl Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- SetFnAsCtrl Returned Error " + nRet.ToString());
            return nRet;
        }

        /// <summary>
        /// Get Fn key loigical location
        /// </summary>
        /// <param name="bLocation">[out] Fn key swapped</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode GetFnKeyLocation(ref bool bLocation)
        {

            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            try
            {
                Logger.Log(Logger.LogSeverity.Info, "=================================== BaseUtillityInterface -- GetFnKeyLocation Enter ===================================");
                StringBuilder retVal = new StringBuilder(255);

                string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG, 
                                                                          string.Empty, string.Empty);
                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- GetFnKeyLocation registry path is not found or empty in registry");
                    nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                    goto Exit;
                }
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                string strDllPath = retVal.ToString();

                if (!System.IO.File.Exists(strDllPath))
                {
                    nRet = BaseUtilErrorCode.DLL_NOT_FOUND;
                    Logger.Log(Logger.LogSeverity.Warn, "BaseUtillityInterface -- GetFnKeyLocation No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }

                // Fetches GetFnKeyLocation. Its single ref bool is marshaled as a four-byte BOOL
                // that the native side writes through the pointer.
                LFPGETFNKEYLOCATION GetKeyLocation = (LFPGETFNKEYLOCATION)GetBaseUtilityAPIAddress(strDllPath, BASEUTILAPI_GETFNKEYLOCATION, typeof(LFPGETFNKEYLOCATION));
                if (null == GetKeyLocation)
                {
                    nRet = BaseUtilErrorCode.DLL_METHOD_NOT_FOUND;
                    goto Exit;
                }

                // bLocation is returned as the native side left it, together with SUCCESS or
                // FAILED.
                if (GetKeyLocation(ref bLocation))
                {
                    nRet = BaseUtilErrorCode.SUCCESS;
                }
                else
                {
                    nRet = BaseUtilErrorCode.FAILED;
                }

                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- GetFnKeyLocation Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- GetFnKeyLocation Returned Error" + nRet.ToString());
            return nRet;
        }

        /// <summary>
        /// Set Fn key logical location
        /// </summary>
        /// <param name="bSwap">Value to be set</param>
        /// <param name="bReboot">[out] System reboot is needed or not</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode SetFnKeyLocation(bool bSwap, ref bool bReboot)
        {
            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            try
            {
                Logger.Log(Logger.LogSeverity.Info, "=================================== BaseUtillityInterface -- SetFnKeyLocation Enter ===================================");
                StringBuilder retVal = new StringBuilder(255);

                string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG, 
                                                                          string.Empty, string.Empty);
                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- SetFnKeyLocation registry path is not found or empty in registry");
                    nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                    goto Exit;
                }
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                string strDllPath = retVal.ToString();

                if (!System.IO.File.Exists(strDllPath))
                {
                    nRet = BaseUtilErrorCode.DLL_NOT_FOUND;
                    Logger.Log(Logger.LogSeverity.Warn, "BaseUtillityInterface -- SetFnKeyLocation No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }

                // Same hiding as in SetFnAsCtrl: the local delegate carries this method's name, so
                // the call below reaches the native export.
                LFPSETFNKEYLOCATION SetFnKeyLocation = (LFPSETFNKEYLOCATION)GetBaseUtilityAPIAddress(strDllPath, BASEUTILAPI_SETFNKEYLOCATION, typeof(LFPSETFNKEYLOCATION));
                if (null == SetFnKeyLocation)
                {
                    nRet = BaseUtilErrorCode.DLL_METHOD_NOT_FOUND;
                    goto Exit;
                }

                // bReboot is written by the native side through the ref and passed back untouched,
                // even on FAILED. Acting on it, for example by calling RestartMachine, is left to
                // the caller.
                if (SetFnKeyLocation(bSwap, ref bReboot))
                {
                    nRet = BaseUtilErrorCode.SUCCESS;
                }
                else
                {
                    nRet = BaseUtilErrorCode.FAILED;
                }

                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- SetFnKeyLocation Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- SetFnKeyLocation Returned Error" + nRet.ToString());
            return nRet;
        }

        /// <summary>
        /// Select Primary function
        /// </summary>
        /// <param name="bEnable">Value to be set</param>
        /// <param name="bReboot">[out] System reboot is needed or not to be done</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode SelectPrimaryFunction(bool bEnable, ref bool bReboot)
        {

            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            try
            {
                Logger.Log(Logger.LogSeverity.Info, "=================================== BaseUtillityInterface -- SelectPrimaryFunction enter ===================================");
                StringBuilder retVal = new StringBuilder(255);

                string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG, 
                                                                          string.Empty, string.Empty);
                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- SelectPrimaryFunction registry path is not found or empty in registry");
                    nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                    goto Exit;
                }
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                string strDllPath = retVal.ToString();

                if (!System.IO.File.Exists(strDllPath))
                {
                    nRet = BaseUtilErrorCode.DLL_NOT_FOUND;
                    Logger.Log(Logger.LogSeverity.Warn, "BaseUtillityInterface -- SelectPrimaryFunction No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }

                // Looks up the SelectPrimaryFunction export. The local is named
                // SetPrimaryFunction, so here the delegate does not hide the method name.
                LFPSELECTPRIMARYFUNCTION SetPrimaryFunction = (LFPSELECTPRIMARYFUNCTION)GetBaseUtilityAPIAddress(strDllPath, BASEUTILAPI_SELECTPRIMARYFUNCTION, typeof(LFPSELECTPRIMARYFUNCTION));
                if (null == SetPrimaryFunction)
                {
                    nRet = BaseUtilErrorCode.DLL_METHOD_NOT_FOUND;
                    goto Exit;
                }

                // As in SetFnKeyLocation, the native side reports through bReboot whether a
                // restart is needed, and this wrapper passes the flag back unchanged whatever the
                // result code.
                if (SetPrimaryFunction(bEnable, ref bReboot))
                {
                    nRet = BaseUtilErrorCode.SUCCESS;
                }
                else
                {
                    nRet = BaseUtilErrorCode.FAILED;
                }

                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- SelectPrimaryFunction Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- SelectPrimaryFunction Returned " + nRet.ToString());
            return nRet;
        }

        /// <summary>
        /// Enable FN Sticky
        /// </summary>
        /// <param name="bEnable">Value to be set</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode EnableFnSticky(bool bEnable)
        {

            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            try
            {
                Logger.Log(Logger.LogSeverity.Info, "=================================== BaseUtillityInterface -- EnableFnSticky Enter ===================================");
                StringBuilder retVal = new StringBuilder(255);

                string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG,
                                                                          string.Empty, string.Empty);
                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- EnableFnSticky registry path is not found or empty in registry");
                    nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                    goto Exit;
                }
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                string strDllPath = retVal.ToString();

                if (!System.IO.File.Exists(strDllPath))
                {
                    nRet = BaseUtilErrorCode.DLL_NOT_FOUND;
                    Logger.Log(Logger.LogSeverity.Warn, "BaseUtillityInterface -- EnableFnSticky No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }

                // The EnableFnSticky export takes a single bool marshaled as a four-byte BOOL. The
                // same call enables or disables depending on bEnable.
                LFPENABLEFNSTICKKEY SetFnSticky = (LFPENABLEFNSTICKKEY)GetBaseUtilityAPIAddress(strDllPath, BASEUTILAPI_ENABLEFNSTICKKEY, typeof(LFPENABLEFNSTICKKEY));
                if (null == SetFnSticky)
                {
                    nRet = BaseUtilErrorCode.DLL_METHOD_NOT_FOUND;
                    goto Exit;
                }

                if (SetFnSticky(bEnable))
                {
                    nRet = BaseUtilErrorCode.SUCCESS;
                }
                else
                {
                    nRet = BaseUtilErrorCode.FAILED;
                }

                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- EnableFnSticky Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- EnableFnSticky Returned Error" + nRet.ToString());
            return nRet;
        }

        /// <summary>
        /// Lock Fn lock
        /// </summary>
        /// <param name="bLock">Value to be set</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode LockFnLock(bool bLock)
        {

            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            try
            {
                Logger.Log(Logger.LogSeverity.Info, "=================================== BaseUtillityInterface -- LockFnLock Enter ===================================");
                StringBuilder retVal = new StringBuilder(255);

                string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG,
                                                          string.Empty, string.Empty);
                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- LockFnLock registry path is not found or empty in registry");
                    nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                    goto Exit;
                }
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                string strDllPath = retVal.ToString();

                if (!System.IO.File.Exists(strDllPath))
                {
                    nRet = BaseUtilErrorCode.DLL_NOT_FOUND;
                    Logger.Log(Logger.LogSeverity.Warn, "BaseUtillityInterface -- LockFnLock No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }

                // Same single-bool shape as EnableFnSticky, here for the LockFnLock export.
                LFPLOCKFNLOCK SetFnLock = (LFPLOCKFNLOCK)GetBaseUtilityAPIAddress(strDllPath, BASEUTILAPI_LOCKFNLOCK, typeof(LFPLOCKFNLOCK));
                if (null == SetFnLock)
                {
                    nRet = BaseUtilErrorCode.DLL_METHOD_NOT_FOUND;
                    goto Exit;
                }

                if (SetFnLock(bLock))
                {
                    nRet = BaseUtilErrorCode.SUCCESS;
                }
                else
                {
                    nRet = BaseUtilErrorCode.FAILED;
                }

                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- LockFnLock Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- LockFnLock Returned Error" + nRet.ToString());
            return nRet;
        }

        /// <summary>
        /// Restart Machine
        /// </summary>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode RestartMachine()
        {

            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            try
            {
                Logger.Log(Logger.LogSeverity.Info, "=================================== BaseUtillityInterface -- RestartMachine Enter ===================================");
                StringBuilder retVal = new StringBuilder(255);

                string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG, 
                                                                          string.Empty, string.Empty);
                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- registry path is not found or empty in registry");
                    nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                    goto Exit;
                }
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                string strDllPath = retVal.ToString();

                if (!System.IO.File.Exists(strDllPath))
                {
                    nRet = BaseUtilErrorCode.DLL_NOT_FOUND;
                    Logger.Log(Logger.LogSeverity.Warn, "BaseUtillityInterface -- No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }

                // Fetches the RestartMachine export. The FreeLibrary and logging that follow run
                // only once the native call has returned control.
                LFPRESTARTMACHINE RestartM = (LFPRESTARTMACHINE)GetBaseUtilityAPIAddress(strDllPath, BASEUTILAPI_RESTARTMACHINE, typeof(LFPRESTARTMACHINE));
                if (null == RestartM)
                {
                    nRet = BaseUtilErrorCode.DLL_METHOD_NOT_FOUND;
                    goto Exit;
                }

                // Takes no input. It pairs with the bReboot flags from SetFnKeyLocation and
                // SelectPrimaryFunction, which this class leaves to the caller to act on.
                if (RestartM())
                {
                    nRet = BaseUtilErrorCode.SUCCESS;
                }
                else
                {
                    nRet = BaseUtilErrorCode.FAILED;
                }

                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- RestartMachine Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- RestartMachine Returned " + nRet.ToString());
            return nRet;
        }

		#region Password Privacy Funcs
        /// <summary>
        /// Get Shadow password
        /// </summary>
        /// <param name="config">shadow password(show or read)</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode GetShadowConfig(ref UInt32 config)
        {

            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            try
            {
                Logger.Log(Logger.LogSeverity.Info, "=================================== BaseUtillityInterface -- GetShadowConfig enter ===================================");
                StringBuilder retVal = new StringBuilder(255);

                string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG,
                                                                          string.Empty, string.Empty);
                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- GetShadowConfig registry path is not found or empty in registry");
                    nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                    goto Exit;
                }
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                string strDllPath = retVal.ToString();

                if (!System.IO.File.Exists(strDllPath))
                {
                    nRet = BaseUtilErrorCode.DLL_NOT_FOUND;
                    Logger.Log(Logger.LogSeverity.Warn, "BaseUtillityInterface -- GetShadowConfig No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }

                // Reads the shadow configuration word into config through the ref. Its bits are
                // passed back as they are, without being decoded here.
                LFPGETSHADOWCONFIG GetPwdPrivacy = (LFPGETSHADOWCONFIG)GetBaseUtilityAPIAddress(strDllPath, BASEUTILAPI_GETSHADOWCONFIG, typeof(LFPGETSHADOWCONFIG));
                if (null == GetPwdPrivacy)
                {
                    nRet = BaseUtilErrorCode.DLL_METHOD_NOT_FOUND;
                    goto Exit;
                }

                // Result code follows only the native return value; config is returned either way.
                if (GetPwdPrivacy(ref config))
                {
                    nRet = BaseUtilErrorCode.SUCCESS;
                }
                else
                {
                    nRet = BaseUtilErrorCode.FAILED;
                }

                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- GetShadowConfig Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- GetShadowConfig Returned Error " + nRet.ToString());
            return nRet;
        }

        /// <summary>
        /// Enable Password Privacy
        /// </summary>
        /// <param name="bWindowsPwd">Windows password</param>
        /// <param name="bApplicationPwd">Application password</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode EnablePasswordPrivacy(bool bWindowsPwd, bool bApplicationPwd)
        {

            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            try
            {
                Logger.Log(Logger.LogSeverity.Info, "=================================== BaseUtillityInterface -- EnablePasswordPrivacy enter ===================================");
                StringBuilder retVal = new StringBuilder(255);

                string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG,
                                                                          string.Empty, string.Empty);
                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- EnablePasswordPrivacy registry path is not found or empty in registry");
                    nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                    goto Exit;
                }
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                string strDllPath = retVal.ToString();

                if (!System.IO.File.Exists(strDllPath))
                {
                    nRet = BaseUtilErrorCode.DLL_NOT_FOUND;
                    Logger.Log(Logger.LogSeverity.Warn, "BaseUtillityInterface -- EnablePasswordPrivacy No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }

                // Two independent flags are forwarded positionally, Windows password first and
                // application password second. Swapping the arguments would change which password
                // type each flag controls without any error.
                LFPENABLEPASSWORDPRIVACY SetPwdPrivacy = (LFPENABLEPASSWORDPRIVACY)GetBaseUtilityAPIAddress(strDllPath, BASEUTILAPI_ENABLE_PASSWORDPRIVACY, typeof(LFPENABLEPASSWORDPRIVACY));
                if (null == SetPwdPrivacy)
                {
                    nRet = BaseUtilErrorCode.DLL_METHOD_NOT_FOUND;
                    goto Exit;
                }

                // Both flags go in one native call, so neither setting changes on its own through
                // this wrapper.
                if (SetPwdPrivacy(bWindowsPwd, bApplicationPwd))
                {
                    nRet = BaseUtilErrorCode.SUCCESS;
                }
                else
                {
                    nRet = BaseUtilErrorCode.FAILED;
                }

                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- EnablePasswordPrivacy Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- EnablePasswordPrivacy Returned Error " + nRet.ToString());
            return nRet;
        }

        /// <summary>
        /// Set Shadow Level
        /// </summary>
        /// <param name="level">Shadow level</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode SetShadowLevel(UInt32 level)
        {
            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            try
            {
                Logger.Log(Logger.LogSeverity.Info, "=================================== BaseUtillityInterface -- SetShadowLevel enter ===================================");
                StringBuilder retVal = new StringBuilder(255);

                string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG,
                                                                          string.Empty, string.Empty);
                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- SetShadowLevel registry path is not found or empty in registry");
                    nRet = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                    goto Exit;
                }
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                string strDllPath = retVal.ToString();

                if (!System.IO.File.Exists(strDllPath))
                {
                    nRet = BaseUtilErrorCode.DLL_NOT_FOUND;
                    Logger.Log(Logger.LogSeverity.Warn, "BaseUtillityInterface -- SetShadowLevel No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }

                // level is forwarded as a 32-bit unsigned value with no range check on this side.
                LFPSETSHADOWLEVEL SetPwdLevel = (LFPSETSHADOWLEVEL)GetBaseUtilityAPIAddress(strDllPath, BASEUTILAPI_SETSHADOWLEVEL, typeof(LFPSETSHADOWLEVEL));
                if (null == SetPwdLevel)
                {
                    nRet = BaseUtilErrorCode.DLL_METHOD_NOT_FOUND;
                    goto Exit;
                }

                if (SetPwdLevel(level))
                {
                    nRet = BaseUtilErrorCode.SUCCESS;
                }
                else
                {
                    nRet = BaseUtilErrorCode.FAILED;
                }

                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- SetShadowLevel Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- SetShadowLevel Returned Error " + nRet.ToString());
            return nRet;
        }

		#endregion // Password Privacy funcs
        #endregion

        /// <summary>
        /// Returns the expanded path of the VOIP library when the VoipDll value is set and the file
        /// exists, and an empty string in every other case. No signature check or load happens
        /// here.
        /// </summary>
        public static string GetVOIPDllPath()
        {
            string dllLongPath = String.Empty;
            try
            {
                Logger.Log(Logger.LogSeverity.Info, "=================================== BaseUtillityInterface -- GetVOIPDllPath enter ===================================");
                StringBuilder retVal = new StringBuilder(255);

                string dllShortPath = (string)Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG,
                                                                            REG_BASEUTIL_VOIP_DLL_PATH_NAME, string.Empty);
                // Logs the raw registry text; String.Format writes a null value as an empty
                // string.
                Logger.Log(Logger.LogSeverity.Info, String.Format("BaseUtillityInterface -- GetVOIPDllPath registry path ValicateVOIPDllShortPath {0}", dllShortPath));

                if (String.IsNullOrEmpty(dllShortPath))
                {
                    Logger.Log(Logger.LogSeverity.Info, "BaseUtillityInterface -- GetVOIPDllPath registry path is not found or empty in registry");
                    goto Exit;
                }
                // Same short-to-long expansion and fallback to the raw registry text as the base
                // library wrappers.
                if (0 == NativeMethods.GetLongPathName(dllShortPath, retVal, retVal.Capacity))
                {
                    retVal.Insert(0, dllShortPath);
                }
                dllLongPath = retVal.ToString();
                Logger.Log(Logger.LogSeverity.Info, String.Format("BaseUtillityInterface -- GetVOIPDllPath registry path ValicateVOIPDllLongPath {0}", dllLongPath));

                if (!System.IO.File.Exists(dllLongPath))
                {
                    Logger.Log(Logger.LogSeverity.Warn, "BaseUtillityInterface -- GetVOIPDllPath No Base Utility DLL present, Please check Base Utility driver installed.");
                    goto Exit;
                }
                // The only path that returns a non-empty string; this early return also skips the
                // failure log at Exit.
                return dllLongPath;
            }
            catch (Exception)
            {
                dllLongPath = string.Empty;
            }
        // Reached on a missing value, a missing file or an exception, and every one of these gives
        // an empty string.
        Exit:
            Logger.Log(Logger.LogSeverity.Info, "VOIP interface valicated false ");
            return string.Empty;
        }
        #region VOIP necessary APIs
        /// <summary>
        /// Get VOIP Settings
        /// </summary>
        /// <param name="pVOIPSettings">[out] VOIP settings</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode GetVOIPSettings(ref VoipInfo[] pVOIPSettings)
        {

            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            Logger.Log(Logger.LogSeverity.Info, "BaseUtilityInterface GetVOIPSettings Returned " + nRet.ToString());
            return nRet;
        }

        /// <summary>
        /// Get VOIP App
        /// </summary>
        /// <param name="appName">[out] selected app</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode GetVOIPSelectedApp(ref UInt32 appName)
        {
            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            try
            {
                
                // Goes through VoipDllDepends rather than the GetProcAddress path, so no registry
                // read or FreeLibrary happens here. If the call throws, appName keeps the caller's
                // value and the code is DLL_EXCEPTION.
                appName = VoipDllDepends.GetUserSelectedApp(false);
                Logger.Log(Logger.LogSeverity.Info, String.Format("BaseUtilityInterface GetVOIPSelectedApp - {0}", appName));
            }
            catch (Exception)
            {
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            Logger.Log(Logger.LogSeverity.Info, "BaseUtilityInterface GetVOIPSelectedApp Returned " + nRet.ToString());

            return nRet;
        }

        /// <summary>
        /// Get Voip Supported APP count
        /// </summary>
        /// <param name="count">[out] App count</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode GetVOIPSupportedAppCount(ref UInt32 count)
        {
            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            // Holds the exception text so the exit log can show it; it stays empty when the call
            // succeeds.
            String strExcetptionMessage = "";
            try
            {
                // count is assigned only if the call returns normally; on an exception it keeps
                // the caller's value.
                count = VoipDllDepends.GetSupportedAppCount();
                Logger.Log(Logger.LogSeverity.Info, String.Format("BaseUtilityInterface GetVOIPSupportedAppCount - {0}", count));
            }
            catch (Exception ex)
            {
                 strExcetptionMessage = ex.Message;
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            Logger.Log(Logger.LogSeverity.Info, "BaseUtilityInterface GetVOIPSupportedAppCount Returned " + nRet.ToString() + strExcetptionMessage);

            return nRet;
        }

        /// <summary>
        /// Get Voip Keyboard version
        /// </summary>
        /// <param name="version">[out] version</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode GetVOIPKBDVersion(ref UInt32 version)
        {
            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;
            try
            {
                // Preset to 0xFFFFFFFF (UInt32.MaxValue) before the call. If VoipDllDepends
                // throws, the caller therefore receives that value with DLL_EXCEPTION instead of
                // its original one.
                version = 0xFFFFFFFF;
                version = VoipDllDepends.GetKeyboardVersion();
                Logger.Log(Logger.LogSeverity.Info, String.Format("BaseUtilityInterface GetKeyboardVersion - {0}", version));
            }
            catch (Exception)
            {
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            Logger.Log(Logger.LogSeverity.Info, "BaseUtilityInterface GetVOIPKBDVersion Returned " + nRet.ToString());

            return nRet;
        }

        /// <summary>
        /// Set VOIP App
        /// </summary>
        /// <param name="appName">[in] App name</param>
        /// <returns>Error code</returns>
        public static BaseUtilErrorCode SetVOIPSelectedApp(VoipSupportApp appName)
        {
            BaseUtilErrorCode nRet = BaseUtilErrorCode.SUCCESS;

            try
            {
                // The enum is cast to uint for the call. The result is converted with
                // Convert.ToByte, which maps a bool to 1 or 0 and throws OverflowException for a
                // numeric value above 255. That byte is then cast by number onto
                // BaseUtilErrorCode, so this is the only VOIP wrapper that can return a code other
                // than SUCCESS or DLL_EXCEPTION.
                nRet = (BaseUtilErrorCode)Convert.ToByte(VoipDllDepends.SetUserSelectedApp((uint)appName, false));
                Logger.Log(Logger.LogSeverity.Info, String.Format("BaseUtilityInterface SetVOIPSelectedApp - appName {0}", (uint)appName));
            }
            catch (Exception)
            {
                // Covers the overflow described above as well as any exception from inside
                // VoipDllDepends.
                nRet = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            Logger.Log(Logger.LogSeverity.Info, "BaseUtilityInterface SetVOIPSelectedApp Returned " + nRet.ToString());

            return nRet;
        }
        #endregion // VOIP necessary APIs

        /// <summary>
        /// Common dispose method
        /// </summary>
        public void Dispose()
        {
            // Frees the static handle, so disposing any instance releases a library loaded through
            // any static call. A second Dispose finds the handle at zero and only zeroes it again.
            try
            {
                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    Logger.Log(Logger.LogSeverity.Info, "Unloaded BaseUtility DLL");
                }
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Info, "Exception Thrown : Unloaded BaseUtility DLL - {0}", ex.ToString());
            }
        }
    }
}
