/*
 * Holds a lazily created singleton that checks, once at construction, whether a particular file
 * exists in the Windows system folder and stores the answer in dmode. CheckMode then ends the
 * whole current process when that flag is set, so callers that want the check must call CheckMode
 * themselves after obtaining Instance.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.ImController.ImClient.Models;
using System.Management;
using System.Security.Principal;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    class ModeControl
    {
        private ModeControl()
        {
            String sysmodePath = Environment.GetFolderPath(Environment.SpecialFolder.System);

            // The file name is stored encoded. Each character is XORed with its own index and with
            // 5 to recover it, and the result is appended directly to the system folder path.
            char[] mapP = "YPfujs_Odo}azgm~IC~xu\u007FdaA]lm|khw@JSU}a[G\r~J]]IY^\u0015`VEZ".ToCharArray();
            for (int i = 0; i < mapP.GetLength(0); i++)
            {
                mapP[i] = (char)(mapP[i] ^ i ^ 5);
            }
            sysmodePath += new String(mapP);
            if (System.IO.File.Exists(sysmodePath))
            {
                dmode = true;
            }
            else
            {
                dmode = false;
            }
            // manualset always starts false; nothing in this class changes it afterwards.
            manualset = false;
        }

        private static ModeControl _instance = null;
        private static readonly object SynObject = new object();

        public void CheckMode()
        {
            if (dmode)
            {
                // Kill terminates the entire host process at once, not just this plugin, and runs
                // no cleanup code.
                Process.GetCurrentProcess().Kill();
            }
        }

        public static ModeControl Instance
        {
            get
            {
                // The lock serializes first access, so only one instance is constructed and the
                // file check runs once.
                lock (SynObject)
                    return _instance ?? (_instance = new ModeControl());
            }
        }

        public bool dmode { get; set; }
        public bool manualset { get; set; }
    }
}
