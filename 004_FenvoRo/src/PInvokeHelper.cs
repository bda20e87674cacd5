using System;
using System.Runtime.InteropServices;
using Evritra.RuntimeFullPathDllImport;

namespace FenvoRo
{
    class MethodTemplate
    {
        [DllImport("JustTemplate.dll")]
        public static extern void RunTimeChangedMonitor(IntPtr hwnd, IntPtr hinstance, string lpszCmdLine, int nCmdShow);

        [DllImport("JustTemplate.dll")]
        public static extern void CallbackRegistry(CallbackDelegate callback, CallbackDelegate2 callback2);
    }

    public static class PInvokeHelper
    {
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);


        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("kernel32.dll")]
        internal static extern uint WaitForMultipleObjects(uint nCount, IntPtr[] lpHandles, bool bWaitAll, uint dwMilliseconds);

        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("Advapi32.dll")]
        internal static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool watchSubtree, int notifyFilter, IntPtr hEvent, bool asynchronous);

        /// <summary>
        /// wrapper for PInvoke RegOpenKeyEx
        /// </summary>
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int RegOpenKeyEx(
            UInt32 hKey, string lpSubKey, RegOption dwOptions, RegSAM samDesired, ref IntPtr phkResult);

        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int RegCloseKey(IntPtr hKey);

        /// <summary>
        /// wrapper pattern: RuntimeFullPathDllImport<DELEGATE_TYPE>.CreatePInvokeMethod();
        /// Create a delegate instance pointing to function in TimeChangedMonitor.dll in install folder.
        /// </summary>
        static string dllpath = @"\Evritra\ImController\Plugins\FenvoRo\x86\TimeChangedMonitor.dll";
        public static RunTimeChangedMonitorDelegate TimeChangedMonitorInterfaces = RuntimeFullPathDllImport<RunTimeChangedMonitorDelegate>.CreatePInvokeMethod(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + dllpath, MethodTemplate.RunTimeChangedMonitor);
        public static CallbackRegistryDelegate CallbackRegistryInterfaces = RuntimeFullPathDllImport<CallbackRegistryDelegate>.CreatePInvokeMethod(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + dllpath, MethodTemplate.CallbackRegistry);
        
        public const uint INFINITE = 0xFFFFFFFF;
        /// <summary>
        /// HKEY_CURRENT_USER key
        /// </summary>
        public static UInt32 HKEY_CURRENT_USER = (UInt32)0x80000001;
        /// <summary>
        /// HKEY_LOCAL_MACHINE key
        /// </summary>
        public static UInt32 HKEY_LOCAL_MACHINE = (UInt32)0x80000002;

        public static int REG_NOTIFY_CHANGE_NAME = 0x00000001;
        public static int REG_NOTIFY_CHANGE_ATTRIBUTES = 0x00000002;
        public static int REG_NOTIFY_CHANGE_LAST_SET = 0x00000004;
        public static int REG_NOTIFY_CHANGE_SECURITY = 0x00000008;

        /// <summary>
        /// Registry options
        /// </summary>
        public enum RegOption
        {
            /// <summary>
            /// Non volatile key, default vaule
            /// </summary>
            NonVolatile = 0x00000000,
            /// <summary>
            /// Volatile key
            /// </summary>
            Volatile = 0x00000001,
            /// <summary>
            /// Create symbol link
            /// </summary>
            CreateLink = 0x00000002,
            /// <summary>
            /// backup and restore
            /// </summary>
            BackupRestore = 0x00000004,
            /// <summary>
            /// open symbol link
            /// </summary>
            OpenLink = 0x00000008
        }

        /// <summary>
        /// Registry SAM(Security Account Manager) permission mask, every bit is a permission
        /// </summary>
        [Flags]
        public enum RegSAM
        {
            /// <summary>
            /// queryvalue
            /// </summary>
            QueryValue = 0x0001,
            /// <summary>
            /// setvalue
            /// </summary>
            SetValue = 0x0002,
            /// <summary>
            /// createsubkey
            /// </summary>
            CreateSubKey = 0x0004,
            /// <summary>
            /// enumeratesubkeys
            /// </summary>
            EnumerateSubKeys = 0x0008,
            /// <summary>
            /// notify
            /// </summary>
            Notify = 0x0010,
            /// <summary>
            /// createlink
            /// </summary>
            CreateLink = 0x0020,
            /// <summary>
            /// 32bit key
            /// </summary>
            WOW64_32Key = 0x0200,
            /// <summary>
            /// 64bit key
            /// </summary>
            WOW64_64Key = 0x0100,
            /// <summary>
            /// Win 64/32 res
            /// </summary>
            WOW64_Res = 0x0300,
            /// <summary>
            /// read
            /// </summary>
            Read = (0x00020000 | ((QueryValue | EnumerateSubKeys | Notify) & (~SetValue))),
            /// <summary>
            /// write 
            /// </summary>
            Write = (0x00020000 | ((SetValue | CreateSubKey) & (~(QueryValue | EnumerateSubKeys | Notify)))),
            /// <summary>
            /// excute key
            /// </summary>
            Execute = Read,
            /// <summary>
            /// alloc access
            /// </summary>
            AllAccess = 0x000F003F
        }

        public delegate void RunTimeChangedMonitorDelegate(IntPtr hwnd, IntPtr hinstance, string lpszCmdLine, int nCmdShow);
        public delegate void CallbackRegistryDelegate(CallbackDelegate callback, CallbackDelegate2 callback2);
    }
}
