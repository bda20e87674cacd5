/*
 * Starts the on-screen-display helper. It finds GameRecorderOSDDll.dll in an "osd" folder next to
 * the running assembly and asks SystemProcessLauncherEx to run that DLL's GameRecorderOSDEntry
 * export through the SysWoW64 rundll32 in the user session. The current process id is passed as
 * the entry's argument. GetShortPath turns the DLL path into its short form first and keeps the
 * long path if that conversion fails.
 */
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Text;
using System.Collections.Concurrent;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.ImController.ImClient;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;
using System.Runtime.InteropServices;
using Evritra.Modern.Plugins.GamingUtilities;
using System.Diagnostics;
using System.Reflection;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    class OSDRequestResponder
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string path,
            [MarshalAs(UnmanagedType.LPTStr)] StringBuilder short_path, int short_len);

        /// <summary>
        /// Uses the two-call pattern. The first call, with a null buffer and length 0, returns the
        /// buffer size needed; the second fills a buffer of that size. A zero result from either
        /// call means failure, and the input name is returned unchanged.
        /// </summary>
        public static string GetShortPath(string name)
        {
            int length = 0;
            length = GetShortPathName(name, null, 0);
            if (length == 0)
            {
                return name;
            }

            StringBuilder builder = new StringBuilder(length);
            length = GetShortPathName(name, builder, length);
            if (length == 0)
            {
                return name;
            }

            return builder.ToString();
        }

        public bool LaunchOSDProcessAsync()
        {
            int pid = Process.GetCurrentProcess().Id;
            string dllPath = Assembly.GetExecutingAssembly().Location;
            // Keeps everything before the last backslash of the assembly location, then appends
            // "\osd". This runs outside the try block, so if the location has no backslash,
            // LastIndexOf gives -1 and Substring throws to the caller.
            string workDirectory = dllPath.Substring(0, dllPath.LastIndexOf('\\')) + "\\osd";
            string osdPath = workDirectory + "\\GameRecorderOSDDll.dll";
            string shortPath = GetShortPath(osdPath);
            string programPath = "\"c:\\windows\\SysWoW64\\rundll32.exe\"";
            // Builds the rundll32 argument as the quoted short DLL path, a comma, the entry name,
            // a space, then the pid.
            string arguments = "\"" + shortPath + "\",GameRecorderOSDEntry " + pid;
            Logger.Log(Logger.LogSeverity.Info, "Lauch osd process {0}......!\n", osdPath);
            int? result = null;
            try
            {
                result = SystemProcessLauncherEx.Instance.LaunchSystemProcessInUserSession(programPath, arguments, workDirectory, false);
                if (result.HasValue)
                {
                    Logger.Log(Logger.LogSeverity.Info, "Lauch osd process result:\n{0}", result);
                }
                else
                {
                    Logger.Log(Logger.LogSeverity.Info, "Lauch osd process failed!\n");
                }
            }
            catch (Exception)
            {
                Logger.Log(Logger.LogSeverity.Info, "Lauch osd process failed!!!\n");
            }
            // Any value from the launcher counts as success, whatever its number. Only a null
            // result, including the case where the launcher threw, returns false.
            if (result == null)
            {
                return false;
            }
            return true;
        }
    }


}
