/*
 * Shows gaming toasts after game detection reports a changed game event with a Close update. The
 * class keeps the last game event value seen in HKEY_LOCAL_MACHINE and acts only when that value
 * changes. On a Close it runs GamingToast on a background task. GamingToast tries an off alarm
 * toast first and a tips toast only if none was shown, asking the network protect control before
 * the optimization control each time.
 */
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.GameDetect;
using Evritra.Modern.Plugins.GamingToast;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Win32;
using System.Threading;
using System.Threading.Tasks;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    class ToastControl : BaseControl
    {
        public static bool getSupport()
        {
            return true;
        }

        /// <summary>
        /// Running toast task. A Close arriving while it is unfinished starts no second one.
        /// </summary>
        Task<bool> toastTask = null;
        /// <summary>
        /// Game event value last seen. It is read in the constructor so that a value unchanged
        /// since startup does not trigger a toast.
        /// </summary>
        int lastGameEvent = 0;
        public ToastControl(bool gameModeSupport) :
            base(getSupport(), gameModeSupport)
        {
            RegistryHelper.GetInstance().GetRegistryInt(Registry.LocalMachine, GameDetectRegString.RegGameEventPath, GameDetectRegString.RegGameEventValue, ref lastGameEvent);
            Logger.Log(Logger.LogSeverity.Info, "{0} bsupport={1} gameModeSupport={2} gameEvent= {3}", getName(), isSupport(), getGameModeSupport(), lastGameEvent);
        }

        public override string getName()
        {
            return "ToastControl";
        }

        public override OP_TYPE getStatus()
        {
            return OP_TYPE.None;
        }

        /// <summary>
        /// Events and plain status requests are accepted and ignored; only setStatusWithGamelist
        /// does any work.
        /// </summary>
        public override bool HandleEvent(EventType evtype)
        {
            return true;
        }
        public override bool setStatus(OP_TYPE optype)
        {
            return true;
        }
        private bool IsInstallNetDriver()
        {
            var status = NetworkSettingsAgent.GetInstance().GetDriverStatus();
            foreach (var item in status.GamingCommonListItem)
            {
                // Only a driver entry FbnetFilter with the value "Install" counts as installed,
                // matched exactly and case-sensitively.
                if (item.Key == "FbnetFilter" && item.Value == "Install")
                {
                    return true;
                }
            }
            return false;
        }

        public bool OffAlarm()
        {
            NetworkProtectControl networkControl = (NetworkProtectControl)ControlManager.getInstance().getPluginControl("NetworkProtectControl");
            bool ret = false;
            // Network protect is tried only when it is supported and its driver is installed. A
            // false result from it, or skipping it, passes the turn to the optimization control.
            if (networkControl != null && networkControl.isSupport() && IsInstallNetDriver() == true)
            {
                ret = networkControl.DispalyOffAlarmToast();
            }
            if (false == ret)
            {
                OptimizationControl optControl = (OptimizationControl)ControlManager.getInstance().getPluginControl("Optimization");
                if (optControl != null && optControl.isSupport())
                {
                    ret = optControl.DispalyOffAlarmToast();
                }
            }
            return ret;
        }

        public bool GamingTips()
        {
            NetworkProtectControl networkControl = (NetworkProtectControl)ControlManager.getInstance().getPluginControl("NetworkProtectControl");
            bool ret = false;
            if (networkControl != null && networkControl.isSupport() && IsInstallNetDriver() == true)
            {
                ret = networkControl.DisplayTips();
            }
            if (false == ret)
            {
                OptimizationControl optControl = (OptimizationControl)ControlManager.getInstance().getPluginControl("Optimization");
                if (optControl != null && optControl.isSupport())
                {
                    ret = optControl.DisplayTips();
                }
            }
            return ret;
        }

        public bool GamingToast()
        {
            // Short-circuit: tips are tried only when no off alarm toast was shown.
            return OffAlarm() || GamingTips();
        }

        public override bool setStatusWithGamelist(OP_TYPE optype, GetRunningGamelistResponse gamelist)
        {
            int gameEvent = 0;
            RegistryHelper.GetInstance().GetRegistryInt(Registry.LocalMachine, GameDetectRegString.RegGameEventPath, GameDetectRegString.RegGameEventValue, ref gameEvent);
            // An unchanged value counts as nothing new: no toast is started, and true is still
            // returned.
            if (gameEvent == lastGameEvent)
            {
                return true;
            }
            // The value is stored for Open updates too, so only a Close that arrives with a
            // changed value starts a toast.
            lastGameEvent = gameEvent;
            if (OP_TYPE.Close == optype)
            {
                if (toastTask != null && toastTask.IsCompleted == false)
                {
                    return true;
                }

                // Runs on a long-running task so the caller returns without waiting for the toast
                // checks and sends.
                toastTask = Task.Factory.StartNew(() => this.GamingToast(), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            }
            return true;
        }
    }
}
