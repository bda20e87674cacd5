/*
 * Keeps a hotkey monitor process running for the current user. On SystemResume or UserLogon it
 * checks the current-user registry for a hotkey entry whose Valid value is 0. If one exists and
 * the monitor is not running, it launches it through HokeyMonitorResponder; if none exists, it
 * kills any process it launched earlier. The launched process id and a running flag are kept
 * between calls so that a monitor which has exited is detected and relaunched.
 */
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Threading;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    /// <summary>
    /// Monitor hotkeys for Fn-E, Fn-Q, game record.
    /// </summary>
    internal class HotkeyMonitorControl : BaseControl
    {
        /// <summary>
        /// To launch HotKey.dll in different user session
        /// </summary>
        private HokeyMonitorResponder _hotkeymonitorrequestResponder;

        /// <summary>
        /// Mark if Hotkey.dll has already launched
        /// </summary>
        private bool _IsAlreadyRun;
        /// <summary>
        /// Id returned by the last successful launch; 0 means no process is known.
        /// </summary>
        private int processId;

        public HotkeyMonitorControl(bool gameModeSupport) : base(getSupport(), gameModeSupport)
        {
            _hotkeymonitorrequestResponder = new HokeyMonitorResponder();
            _IsAlreadyRun = false;
            processId = 0;
        }

        /// <summary>
        /// If Hotkey.dll is launched
        /// </summary>
        /// <returns></returns>
        public bool IsHasHotkeyFeature()
        {
            // Scans each subkey under the hotkey root in the current user's hive and stops at the
            // first one whose Valid value reads 0. A missing root, no subkeys, unreadable values
            // or an exception all give false.
            bool bHasHotKey = false;
            try
            {
                RegistryHelper registryhelper = RegistryHelper.GetInstance();
                string RootRegPath = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey";
                RegistryKey tempTelemetryRegKey = null;

                if (registryhelper.GetSubKey(Registry.CurrentUser, RootRegPath, ref tempTelemetryRegKey))
                {
                    string[] sApps = tempTelemetryRegKey.GetSubKeyNames();
                    foreach (var app in sApps)
                    {
                        string sTelemetryPackagePath = String.Format(@"{0}\{1}", RootRegPath, app);
                        int m_Valid = 0; ;
                        if (registryhelper.GetRegistryInt(Registry.CurrentUser, sTelemetryPackagePath, "Valid", ref m_Valid))
                        {
                            if(m_Valid == 0)
                            {
                                bHasHotKey = true;
                                break;
                            }
                        }
                    }
                    tempTelemetryRegKey.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Info, "Failed to IsHasHotkeyFeature.{0}\n", ex.Message);
            }
            return bHasHotKey;
        }

        /// <summary>
        /// Always returns true, so the isSupport check in HandleEvent always passes. The tag "1" is
        /// written synchronously only when either button is reported, and this method never removes
        /// it. A WMI exception is not caught here.
        /// </summary>
        public static bool getSupport()
        {
            HardwareInfoFromWMI wmiHardInfo = new HardwareInfoFromWMI();
            if (wmiHardInfo.IsSupportLedSwitchButton() || wmiHardInfo.IsSupportGameRecordButton())
            {
                RegistryHelper.GetInstance().SetRegistryData(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags", "System.Profile.Gaming.Inputcontrol", "1");
            }
            return true;
        }

        public override string getName()
        {
            return "HotkeyMonitorControl";
        }

        public override OP_TYPE getStatus()
        {
            return OP_TYPE.Close;
        }

        public override bool HandleEvent(EventType evtype)
        {
            if(!isSupport())
            {
                return true;
            }
            // Only resume and logon trigger a launch check; every other event is accepted and
            // ignored.
            if (evtype == EventType.SystemResume || evtype == EventType.UserLogon)
            {
                LaunchHotKeyIfNotRunning();
            }
            
            return true;
        }
        
        public override bool setStatus(OP_TYPE optype)
        {
            return true;
        }

        /// <summary>
        /// GetProcessById throws ArgumentException when no process has that id, and that case maps
        /// to false.
        /// </summary>
        private static bool IsProcessRunning(int id)
        {
            try
            {
                Process.GetProcessById(id);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Launch HotKey.dll
        /// </summary>
        /// <returns></returns>
        public bool LaunchHotKeyIfNotRunning()
        {
            if (IsHasHotkeyFeature())
            {
                // If the previously launched process has since exited, the flag is cleared so the
                // relaunch below runs.
                if (_IsAlreadyRun && processId != 0 && !IsProcessRunning(processId))
                {
                    _IsAlreadyRun = false;
                }
                if (!_IsAlreadyRun)
                {
                    // Makes up to 100 attempts one second apart, so this call can block for about
                    // 100 seconds if launching keeps failing. On success the responder fills
                    // processId.
                    for (int index = 0; index < 100; ++index)
                    {
                        _IsAlreadyRun = _hotkeymonitorrequestResponder.LaunchHotkeyMonitorSyn(ref processId);
                        if (_IsAlreadyRun)
                        {
                            break;
                        }
                        //If not launched now, wait and retry
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                else
                {
                    Logger.Log(Logger.LogSeverity.Info, "HotKey dll has already run.");
                }
            }
            else
            {
                // The feature is gone, so the known process is killed. A process that no longer
                // exists (ArgumentException) or has already exited (InvalidOperationException) is
                // ignored, and the id is then forgotten.
                if (processId != 0)
                {
                    Logger.Log(Logger.LogSeverity.Info, "HotKey is killed.");
                    try
                    {
                        Process p = Process.GetProcessById(processId);
                        p.Kill();
                    }
                    catch (ArgumentException)
                    {
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    processId = 0;
                    _IsAlreadyRun = false;
                }
            }
            // True means a monitor process is believed to be running after this call.
            return _IsAlreadyRun;
        }
    }
}
