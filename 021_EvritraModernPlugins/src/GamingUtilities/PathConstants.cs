/*
 * Finds the folder that holds the executing plugin assembly and adds it to the process's DLL
 * search directories, so native libraries beside the plugin can be loaded. Get lazily builds one
 * shared instance and computes its GamingPluginFolder on first access. SetSearchPath registers
 * that folder through AddDllDirectory and records that it did so.
 */
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    class PathConstants
    {
        #region Dll SetDllDirectory
        private static PathConstants _pathConstants = null;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int AddDllDirectory(string path);

        private static bool _IsAlreadySetSearchPath = false;

        public static PathConstants Get
        {
            get
            {
                if (_pathConstants == null)
                {
                    _pathConstants = new PathConstants
                    {
                        GamingPluginFolder = PathConstants.GetGamingPluginFolder()
                    };
                }
                return _pathConstants;
            }
        }

        public string GamingPluginFolder { get; private set; }

        /// <summary>
        /// GetGamingPluginFolder
        /// </summary>
        /// <returns></returns>
        public static string GetGamingPluginFolder()
        {
            try
            {
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                // CodeBase is a file URI, so its path is unescaped (%20 back to a space) before
                // the directory is taken. A trailing separator is appended so file names can be
                // concatenated directly, and "" is returned if any step throws.
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path)) + Path.DirectorySeparatorChar;
            }
            catch (Exception ex1)
            {
                Logger.Log(Logger.LogSeverity.Error, "PathConstants Exception {0}", ex1.Message);
                return "";
            }
        }

        /// <summary>
        /// SetSearchPath
        /// </summary>
        public void SetSearchPath()
        {
            // The static flag limits registration to the first call in the process. It is set
            // whatever value AddDllDirectory returns.
            if (!PathConstants._IsAlreadySetSearchPath)
            {
                AddDllDirectory(PathConstants.Get.GamingPluginFolder);
                PathConstants._IsAlreadySetSearchPath = true;
            }
        }
        #endregion
    }
}
