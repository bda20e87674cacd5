using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    internal class HokeyMonitorResponder
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetShortPathName(
            [MarshalAs(UnmanagedType.LPTStr)]
       string path,
            [MarshalAs(UnmanagedType.LPTStr)]
       StringBuilder short_path,
            int short_len
   );

        [DllImport("psapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int GetModuleFileNameEx(IntPtr hProcess, IntPtr hModule, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpFilename, int nSize);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr GetModuleHandle([MarshalAs(UnmanagedType.LPTStr)] String lpModuleName);

        public static string GetShortPath(string name)
        {
            int len = 0;
            string result;

            len = GetShortPathName(name, null, 0);
            if (len == 0) return name;

            StringBuilder sb = new StringBuilder(len);

            len = GetShortPathName(name, sb, len);
            if (len == 0) return name;


            result = sb.ToString();
            return result;
        }

        public bool LaunchHotkeyMonitorSyn(ref int outProcessId)
        {
            IntPtr processHandle;
            try
            {
                processHandle = Process.GetCurrentProcess().Handle;
            }
            catch
            {
                return false;
            }
            StringBuilder sbFilePath = new StringBuilder(255);

            Logger.Log(Logger.LogSeverity.Debug, "Lauch hotkey process =>\n");

            //Loads the path of the module.
            GetModuleFileNameEx(processHandle, GetModuleHandle("PelsaVex.dll"), sbFilePath, sbFilePath.Capacity);

            //for Add plug-ins to Deploy folder.
            string fileName = Assembly.GetExecutingAssembly().Location;
            string appFolder1 = fileName.Substring(0, fileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
            string hokeyMonitorName = appFolder1 + System.IO.Path.DirectorySeparatorChar + "HotkeyMonitor.dll";
            string shortFileName = GetShortPath(hokeyMonitorName);

            string app = "\"c:\\windows\\system32\\rundll32.exe\"";
            string @params = "\"" + shortFileName + "\",HotkeyMonitorEntry";

            Logger.Log(Logger.LogSeverity.Debug, "Lauch hotkey process {0}......!\n", hokeyMonitorName);

            int? launchResult = null;

            try
            {
                launchResult = SystemProcessLauncherEx.Instance.LaunchSystemProcessInUserSession(app, @params, appFolder1, false);

                if (launchResult != null)
                {
                    outProcessId = (int)launchResult;
                    Logger.Log(Logger.LogSeverity.Debug, "Lauch hotkey process result:\n{0}", launchResult);
                }
                else
                {
                    Logger.Log(Logger.LogSeverity.Debug, "Lauch hotkey process failed!\n");
                }
            }
            catch (Exception)
            {
                Logger.Log(Logger.LogSeverity.Debug, "Lauch hotkey process failed!!!\n");
            }

            return launchResult != null;
        }

    }
}
