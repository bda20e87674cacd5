/*
 * Wraps the native NetworkBoostModule library for the network-boost feature behind a lazily
 * created singleton. It turns the library's integer return codes and fixed-size structs into
 * contract objects. Creating the instance calls InitDll, so the native library is initialized
 * before any wrapper method can run. Every public wrapper holds one shared lock, so calls into the
 * native module never overlap across threads. Process lists are read in two steps: a count call
 * sizes a ProcessInfo array, then a fill call populates it. Each entry becomes a list item keyed
 * ProcessDescription, IconName and ProcessPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    internal class NetworkSettingsAgent
    {
        /// <summary>
        /// Single shared instance, created on the first GetInstance call.
        /// </summary>
        private static NetworkSettingsAgent g_Agent = null;
        /// <summary>
        /// Guards only the creation of g_Agent; native calls use the separate g_functionlockObj, so
        /// they never wait on this lock.
        /// </summary>
        private static object g_lockObj = new Object();
        private static object g_functionlockObj = new Object();

        private NetworkSettingsAgent()
        {
            InitDllMethod();
        }

        /// <summary>
        /// Double-checked creation: the outer test skips locking once the agent exists. The inner
        /// test stops a second construction when two threads pass the outer test together.
        /// </summary>
        public static NetworkSettingsAgent GetInstance()
        {
            if (g_Agent == null)
            {
                lock (g_lockObj)
                {
                    if (g_Agent == null)
                        g_Agent = new NetworkSettingsAgent();
                }
            }
            return g_Agent;
        }
        /// <summary>
        /// Each element is marshalled as an inline 260-character UTF-16 buffer matching the native
        /// layout; longer paths are truncated when marshalled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct GamePathList
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string strProc;
        };

        /// <summary>
        /// Three inline UTF-16 buffers per element: 260 + 102400 + 260 = 102920 characters, about
        /// 205,840 bytes. Arrays of this struct grow large quickly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct ProcessInfo
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string strDescriptionName;//Process Description

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 102400)]
            public string strProcIconName; //Process Icon bitmap

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string strProcessPath;//Process path
        };

        #region Dll method
        /// <summary>
        /// Raw native entry points. Their names must match the library's exports exactly, and each
        /// one should be called only through the locked wrappers below.
        /// </summary>
        [DllImport("NetworkBoostModule.dll", EntryPoint = "InitDriver")]
        static public extern void InitDriverMethod();

        [DllImport("NetworkBoostModule.dll", EntryPoint = "InitDll")]
        static public extern void InitDllMethod();

        [DllImport("NetworkBoostModule.dll", EntryPoint = "GetCapability")]
        static public extern int GetCapabilityMethod();

        [DllImport("NetworkBoostModule.dll", EntryPoint = "UninstallUWP")]
        static public extern void UninstallUWPMethod();

        [DllImport("NetworkBoostModule.dll", EntryPoint = "GetDrvierStatus")]
        static public extern int GetDrvierStatusMethod();

        /// <summary>
        /// The native side receives only a pointer, so the element count is passed separately.
        /// </summary>
        [DllImport("NetworkBoostModule.dll", EntryPoint = "StartNetBst", CharSet = CharSet.Unicode)]
        static public extern int StartNetBstMethod
                                    (
                                         [MarshalAs(UnmanagedType.LPArray), In] GamePathList[] strArray,
                                         Int32 count
                                    );
        [DllImport("NetworkBoostModule.dll", EntryPoint = "StopNetBst", CharSet = CharSet.Unicode)]
        static public extern int StopNetBstMethod
                                    (
                                         [MarshalAs(UnmanagedType.LPArray), In] GamePathList[] strArray,
                                         Int32 count
                                    );

        [DllImport("NetworkBoostModule.dll", EntryPoint = "GetNetUsingProNum")]
        static public extern int GetNetUsingProNumMethod();

        /// <summary>
        /// The caller must allocate an array of the size returned by GetNetUsingProNum first. Out
        /// copies the filled structs back into that array. This call and GetProInNetBstLst are
        /// declared Cdecl, while the other imports use the default convention.
        /// </summary>
        [DllImport("NetworkBoostModule.dll", EntryPoint = "GetNetUsingPro", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static public extern void GetNetUsingProMethod
                                        (
                                             [MarshalAs(UnmanagedType.LPArray), Out] ProcessInfo[] processList
                                        );

        [DllImport("NetworkBoostModule.dll", EntryPoint = "GetNetBstLstNum")]
        static public extern int GetNetBstLstNumMethod();

        [DllImport("NetworkBoostModule.dll", EntryPoint = "GetProInNetBstLst", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static public extern void GetProInNetBstLstMethod
                                        (
                                             [MarshalAs(UnmanagedType.LPArray), Out] ProcessInfo[] processList
                                        );

        [DllImport("NetworkBoostModule.dll", EntryPoint = "AddNetBstLst", CharSet = CharSet.Unicode)]
        static public extern int AddNetBstLstMethod(string str);

        [DllImport("NetworkBoostModule.dll", EntryPoint = "DelNetBstLst", CharSet = CharSet.Unicode)]
        static public extern int DelNetBstLstMethod(string str);

        #endregion

        #region Function
        /// <summary>
        /// Driver initialization happens only when a caller asks for it, unlike InitDll, which runs
        /// in the constructor.
        /// </summary>
        public void InitDriver()
        {
            lock (g_functionlockObj)
            {
                InitDriverMethod();
            }
        }

        public void UninstallUWP()
        {
            lock (g_functionlockObj)
            {
                UninstallUWPMethod();
            }
        }

        /// <summary>
        /// Only a native return of 1 marks the NetworkEnhancefeature capability. Any other value
        /// returns the CapabilityResponse exactly as newly constructed.
        /// </summary>
        public CapabilityResponse GetCapability()
        {
            lock (g_functionlockObj)
            {
                CapabilityResponse capabilityResponse = new CapabilityResponse();
                if (GetCapabilityMethod() == 1)
                {
                    capabilityResponse.Capabilities = CapabilityType.NetworkEnhancefeature;
                }
                return capabilityResponse;
            }
        }

        public Contracts.OverClock.DriverStatus GetDriverStatus()
        {
            lock (g_functionlockObj)
            {
                Contracts.OverClock.DriverStatus driverStatus = new Contracts.OverClock.DriverStatus();
                // A native status of 0 maps to "Install" and any other value to "Uninstall"; the
                // result holds a single item keyed FbnetFilter.
                int ret = GetDrvierStatusMethod();

                List<GamingCommonListItem> gamingCommonListItemList = new List<GamingCommonListItem>();
                gamingCommonListItemList.Add(CreateGamingCommonListItem("FbnetFilter", ret == 0 ? "Install" : "Uninstall"));
                driverStatus.GamingCommonListItem = gamingCommonListItemList.ToArray();
                return driverStatus;
            }
        }

        /// <summary>
        /// Starts boosting for the given game paths. The result defaults to "Success", and only a
        /// native return of exactly 1 turns it into "Failed", so 0 and -1 both report success.
        /// </summary>
        public GamingZoneCommonResponse StartNetBoost([MarshalAs(UnmanagedType.LPArray), In] ref GamePathList[] strArray)
        {
            lock (g_functionlockObj)
            {
                GamingZoneCommonResponse commonResponse = new GamingZoneCommonResponse();
                commonResponse.Didsuccess = "Success";
                // An empty array skips the native call and still reports "Success".
                if (strArray.Length != 0)
                {
                    if (StartNetBstMethod(strArray, strArray.Length) == 1)
                        commonResponse.Didsuccess = "Failed";
                }
                return commonResponse;
            }
        }

        /// <summary>
        /// Same result mapping as StartNetBoost, but the native stop call runs even when the array
        /// is empty.
        /// </summary>
        public GamingZoneCommonResponse StopNetBst([MarshalAs(UnmanagedType.LPArray), In] ref GamePathList[] strArray)
        {
            lock (g_functionlockObj)
            {
                GamingZoneCommonResponse commonResponse = new GamingZoneCommonResponse();
                commonResponse.Didsuccess = "Success";
                if (StopNetBstMethod(strArray, strArray.Length) == 1)
                    commonResponse.Didsuccess = "Failed";
                return commonResponse;
            }
        }

        public Contracts.NetworkBoost.NetUsingProcess GetNetUsingProcess()
        {
            lock (g_functionlockObj)
            {
                Contracts.NetworkBoost.NetUsingProcess netUsingProcess = new Contracts.NetworkBoost.NetUsingProcess();
                List<GamingCommonMultipleListItem> GamingCommonMultipleListItemList = new List<GamingCommonMultipleListItem>();

                // The count comes first so the array can be allocated to fit. A count of zero or
                // less skips the fill call and returns an empty list.
                int ProsessNum = GetNetUsingProNumMethod();
                if (ProsessNum > 0)
                {
                    ProcessInfo[] ProsessList = new ProcessInfo[ProsessNum];
                    GetNetUsingProMethod(ProsessList);
                    for (int i = 0; i < ProsessNum; i++)
                    {
                        GamingCommonMultipleListItem multiItem = new GamingCommonMultipleListItem();
                        List<GamingCommonListItem> gamingCommonListItemList = new List<GamingCommonListItem>();
                        // Each native struct becomes three key/value items in a fixed order:
                        // description, icon, path.
                        gamingCommonListItemList.Add(CreateGamingCommonListItem("ProcessDescription", ProsessList[i].strDescriptionName.ToString()));
                        gamingCommonListItemList.Add(CreateGamingCommonListItem("IconName", ProsessList[i].strProcIconName.ToString()));
                        gamingCommonListItemList.Add(CreateGamingCommonListItem("ProcessPath", ProsessList[i].strProcessPath.ToString()));
                        multiItem.GamingCommonListItem = gamingCommonListItemList.ToArray();
                        GamingCommonMultipleListItemList.Add(multiItem);
                    }
                }

                netUsingProcess.GamingCommonMultipleListItem = GamingCommonMultipleListItemList.ToArray();
                return netUsingProcess;
            }
        }

        public Contracts.NetworkBoost.ProcessInNetBoostList GetProcessInNetBoostList()
        {
            lock (g_functionlockObj)
            {
                Contracts.NetworkBoost.ProcessInNetBoostList processInNetBoostList = new Contracts.NetworkBoost.ProcessInNetBoostList();
                List<GamingCommonMultipleListItem> GamingCommonMultipleListItemList = new List<GamingCommonMultipleListItem>();

                // Same count-then-fill pattern as GetNetUsingProcess, but it reads the processes
                // already in the boost list.
                int ProsessNum = GetNetBstLstNumMethod();
                if (ProsessNum > 0)
                {
                    ProcessInfo[] ProsessList = new ProcessInfo[ProsessNum];
                    GetProInNetBstLstMethod(ProsessList);
                    for (int i = 0; i < ProsessNum; i++)
                    {
                        GamingCommonMultipleListItem multiItem = new GamingCommonMultipleListItem();
                        List<GamingCommonListItem> gamingCommonListItemList = new List<GamingCommonListItem>();
                        gamingCommonListItemList.Add(CreateGamingCommonListItem("ProcessDescription", ProsessList[i].strDescriptionName.ToString()));
                        gamingCommonListItemList.Add(CreateGamingCommonListItem("IconName", ProsessList[i].strProcIconName.ToString()));
                        gamingCommonListItemList.Add(CreateGamingCommonListItem("ProcessPath", ProsessList[i].strProcessPath.ToString()));
                        multiItem.GamingCommonListItem = gamingCommonListItemList.ToArray();
                        GamingCommonMultipleListItemList.Add(multiItem);
                    }
                }

                processInNetBoostList.GamingCommonMultipleListItem = GamingCommonMultipleListItemList.ToArray();
                return processInNetBoostList;
            }
        }

        /// <summary>
        /// Adds each path from the request to the native boost list.
        /// </summary>
        public GamingZoneCommonResponse AddNetBoostList(Contracts.NetworkBoost.AcceProcess acceProcess)
        {
            lock (g_functionlockObj)
            {
                GamingZoneCommonResponse commonResponse = new GamingZoneCommonResponse();
                commonResponse.Didsuccess = "Success";
                foreach (var processItem in acceProcess.GamingCommonListItem)
                {
                    // Only items whose key is exactly "ProcessPath" (ordinal, case-sensitive)
                    // reach the native call; other items are ignored.
                    if (string.Equals(processItem.Key, "ProcessPath"))
                    { 
                        // Each path is added independently, so one failure does not stop the rest.
                        // For example, with three paths where the second returns 1, all three
                        // calls run and the result is "Failed".
                        if(AddNetBstLstMethod(processItem.Value) == 1)
                             commonResponse.Didsuccess = "Failed";
                    }
                }
                
                return commonResponse;
            }
        }

        public GamingZoneCommonResponse DeleteNetBoostList(Contracts.NetworkBoost.AcceProcess acceProcess)
        {
            lock (g_functionlockObj)
            {
                GamingZoneCommonResponse commonResponse = new GamingZoneCommonResponse();
                commonResponse.Didsuccess = "Success";
                // Mirrors AddNetBoostList: every "ProcessPath" item is removed separately, and any
                // native return of 1 marks the whole result "Failed".
                foreach (var processItem in acceProcess.GamingCommonListItem)
                {
                    if (string.Equals(processItem.Key, "ProcessPath"))
                    {
                        if( DelNetBstLstMethod(processItem.Value) == 1 )
                            commonResponse.Didsuccess = "Failed";
                    }  
                }
                
                return commonResponse;
            }
        }

        #endregion

        /// <summary>
        /// Builds one key/value entry for the contract lists returned by the methods above.
        /// </summary>
        private GamingCommonListItem CreateGamingCommonListItem(string key, string value)
        {
            return new GamingCommonListItem { Key = key, Value = value };
        }
    }
}
