/*
 * Runs one of two update modes chosen by a command-line argument: applying pending updates, or
 * starting the update manager to check and download. Each mode is guarded by a per-user named
 * mutex, so a second copy of the same mode shuts down at once. Both modes take the manager from
 * the factory, use it, then shut the WPF application down through its dispatcher. EndAutoUpdate
 * stops and disposes that manager.
 */
using Evritra.ModeSwitcher.UpdateManager.Services;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using static Evritra.ModeSwitcher.UpdateManager.UpdateManagerFactory;
using static ModeSwitcher.Utilities.LogCodess;
namespace ModeSwitcher.Utilities
{
    public class AutoUpdate
    {
        private ManualResetEventSlim _updateInProgressEvent = new ManualResetEventSlim(true);
        /// <summary>
        /// Static, so the mutex, which is created already owned, stays referenced and held for the
        /// life of the process.
        /// </summary>
        private static Mutex _mutex = null;
        private IUpdateManager _updateManager = null;
        private CancellationToken _bigCancelToken;

        public AutoUpdate()
        {

        }

        public void ProcessAutoUpdate(string argument)
        {
            // The user's SID makes each mutex name per account; if it is null, the name is just
            // the prefix.
            string user = WindowsIdentity.GetCurrent().User?.Value;
            // argument must not be null. The comparison ignores case, and any other argument does
            // nothing.
            if (argument.ToLower() == "-performselfupdate")
            {
                LOG_INFORMATION(INFORMATION_CODE.APPLICATION_SELFUPDATE_LAUNCHED);
                _mutex = new Mutex(true, $"{"DalviBex_PERFORMUPDATE_"}{user}", out bool createNew);
                // createNew is false when another process already owns this name, so that copy
                // keeps running and this one exits.
                if (!createNew)
                {
                    LOG_INFORMATION(INFORMATION_CODE.APPLICATION_EXISTS);
                    Application.Current.Shutdown();
                    return;
                }

                PerformAutoUpdate();
            }
            else if (argument.ToLower() == "-performdownload")
            {
                LOG_INFORMATION(INFORMATION_CODE.APPLICATION_DOWNLOAD_LAUNCHED);
                _mutex = new Mutex(true, $"{"DalviBex_PERFORMDOWNLOAD_"}{user}", out bool createNew);
                if (!createNew)
                {
                    LOG_INFORMATION(INFORMATION_CODE.APPLICATION_EXISTS);
                    Application.Current.Shutdown();
                    return;
                }

                CheckAutoUpdate();
            }
        }

        public void PerformAutoUpdate()
        {
            _updateInProgressEvent.Set();
            _updateManager = GetUpdateManagerInstance();
            if(_updateManager != null)
            {
                _updateManager.ApplyPendingUpdates();
                _updateInProgressEvent.Reset();
            }
            
            // Shutdown runs on the UI thread through Invoke even when no manager was obtained, so
            // this mode always ends the application.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Application.Current.Shutdown();
            });
        }

        public void CheckAutoUpdate() 
        {
            _updateManager = GetUpdateManagerInstance();
            if (_updateManager != null)
            {
                _updateManager.Start(_bigCancelToken);
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                Application.Current.Shutdown();
            });
        }

        public void EndAutoUpdate()
        {
            if(_updateManager != null)
            {
                // The manager is stopped and waited on before the factory disposes it. The null
                // check makes a second call a no-op.
                _updateManager.StopAndWait(); 
                _updateManager = null;
                DisposeUpdateManager();
            }
        }
    }
}
