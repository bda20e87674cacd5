/*
 * Binds exports of a native DLL, found at a fixed path under the machine-wide application data
 * folder, to static delegate fields. Each field comes from CreatePInvokeMethod, given that full
 * path and the same-named MethodTemplate extern, whose parameters match the delegate type declared
 * here.
 */
using Evritra.RuntimeFullPathDllImport;
using System;
using System.Text;

namespace DolbyAudioPlugin
{
    class AutoOptimization
    {
        /// <summary>
        /// Keep this above the delegate fields. Static initializers run in declaration order, so if
        /// it moved below them it would still be null when they concatenate, leaving only the
        /// folder path.
        /// </summary>
        public static string monitorEventPath = "\\Evritra\\ImController\\Plugins\\DolbyAudioPlugin\\x64\\EventMonitor.dll";

        public static RunCustomMonitorDelegate RunCustomMonitor = RuntimeFullPathDllImport<RunCustomMonitorDelegate>.CreatePInvokeMethod(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + monitorEventPath,
            MethodTemplate.RunCustomMonitor);

        public static CallbackRegistryDelegate CallbackRegistry = RuntimeFullPathDllImport<CallbackRegistryDelegate>.CreatePInvokeMethod(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + monitorEventPath,
            MethodTemplate.CallbackRegistry);

        public static GetEndpointDelegate GetEndpoint = RuntimeFullPathDllImport<GetEndpointDelegate>.CreatePInvokeMethod(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + monitorEventPath,
            MethodTemplate.GetEndpoint);

        public static LaunchUWPDelegate LaunchUWP = RuntimeFullPathDllImport<LaunchUWPDelegate>.CreatePInvokeMethod(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + monitorEventPath,
            MethodTemplate.LaunchUWP);

        public delegate void RunCustomMonitorDelegate(IntPtr hwnd, IntPtr hinstance, string lpszCmdLine, int nCmdShow);

        public delegate void CallbackRegistryDelegate(CallbackDelegateOptimization callback, CallbackDelegateDeviceChange callback2);

        /// <summary>
        /// StringBuilder is marshalled as a writable buffer sized by its capacity, so callers set
        /// the capacity before calling.
        /// </summary>
        public delegate void GetEndpointDelegate(StringBuilder endpoint);

        public delegate int LaunchUWPDelegate(int sku);
    }
}
