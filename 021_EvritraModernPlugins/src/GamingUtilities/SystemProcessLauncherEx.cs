using System;
using System.Diagnostics;
using System.IO;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    /// <summary>
    /// Starts a program for the signed-in user (the plug-in host runs as a service) and gives its process id.
    /// A Windows system program named by its Windows path (c:\windows\...) is the program of that name beside
    /// the plug-ins, else on PATH (where this machine keeps its stand-ins for them).
    /// </summary>
    class SystemProcessLauncherEx
    {
        public static SystemProcessLauncherEx Instance { get; } = new SystemProcessLauncherEx();

        /// <returns>The process id, or null when the program could not be started.</returns>
        public int? LaunchSystemProcessInUserSession(string application, string arguments, string workingDirectory, bool waitForExit)
        {
            try
            {
                string program = application.Trim('"');
                if (program.Length > 2 && program[1] == ':' && Path.DirectorySeparatorChar != '\\')
                {
                    program = program.Substring(program.LastIndexOf('\\') + 1);
                    string beside = Path.Combine(Path.GetDirectoryName(typeof(SystemProcessLauncherEx).Assembly.Location), program);
                    program = File.Exists(beside) ? beside : program;
                }
                Process process = Process.Start(new ProcessStartInfo(program, arguments)
                {
                    WorkingDirectory = workingDirectory,
                    UseShellExecute = false
                });
                if (waitForExit)
                {
                    process.WaitForExit();
                }
                return process.Id;
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "LaunchSystemProcessInUserSession {0}: {1}", application, ex.Message);
                return null;
            }
        }
    }
}
