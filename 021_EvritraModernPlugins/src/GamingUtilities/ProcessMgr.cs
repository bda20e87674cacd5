using System;
using System.Runtime.InteropServices;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    /// <summary>
    /// Opens a file, an app or a protocol URI through the Windows shell.
    /// </summary>
    class ProcessMgr
    {
        public enum ShowCommands
        {
            SW_HIDE = 0,
            SW_SHOWNORMAL = 1,
            SW_SHOWMINIMIZED = 2,
            SW_SHOWMAXIMIZED = 3
        }

        [DllImport("shell32.dll", EntryPoint = "ShellExecuteW", CharSet = CharSet.Unicode)]
        public static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, ShowCommands nShowCmd);
    }
}
