/*
 * Extern declarations whose entry point names and signatures serve as templates for the delegates
 * AutoOptimization builds against its own full DLL path.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DolbyAudioPlugin
{
    class MethodTemplate
    {
        /// <summary>
        /// The parameters follow the rundll32 entry form: window handle, instance handle, command
        /// line and show flag.
        /// </summary>
        [DllImport("JustTemplate.dll", EntryPoint = "RunCustomMonitor")]
        public static extern void RunCustomMonitor(IntPtr hwnd, IntPtr hinstance, string lpszCmdLine, int nCmdShow);

        [DllImport("JustTemplate.dll", EntryPoint = "CallbackRegistry")]
        public static extern void CallbackRegistry(CallbackDelegateOptimization callback, CallbackDelegateDeviceChange callback2);

        [DllImport("JustTemplate.dll", EntryPoint = "GetEndpoint")]
        public static extern void GetEndpoint(StringBuilder endpoint);

        [DllImport("JustTemplate.dll", EntryPoint = "LaunchUWP")]
        public static extern int LaunchUWP(int sku);
    }
}
