using System;
using System.Threading;
using Evritra.Modern.ImController.ImClient.Plugin;

namespace GenericMessagingPlugin.Shared
{
    /// <summary>
    /// Keeps the plug-in alive while pop-ups are showing: each shown pop-up counts once (IncrementManual) until it
    /// ends (DecrementManual); the host is asked to keep the plug-in alive while the count is above zero.
    /// </summary>
    public class PluginLifetimeManager
    {
        private static readonly PluginLifetimeManager _instance = new PluginLifetimeManager();
        private int _manualCount;

        public static bool HasSLRecsPopupInQueue { get; set; }

        public static bool HasDesktopPopupInQueue { get; set; }

        /// <summary>Raised when the system ends a pop-up's time (the UI reports its time-out).</summary>
        public event Action systemTimeOutHandle;

        public static PluginLifetimeManager GetInstance()
        {
            return _instance;
        }

        public void IncrementManual()
        {
            Interlocked.Increment(ref _manualCount);
            PluginManager.GetInstance().SetEventPreference(PluginManager.PluginEventPreference.KeepAlive);
        }

        public void DecrementManual()
        {
            if (Interlocked.Decrement(ref _manualCount) <= 0)
            {
                Interlocked.Exchange(ref _manualCount, 0);
                PluginManager.GetInstance().SetEventPreference(PluginManager.PluginEventPreference.KeepDead);
            }
        }

        public void RaiseSystemTimeOut()
        {
            systemTimeOutHandle?.Invoke();
        }
    }
}
