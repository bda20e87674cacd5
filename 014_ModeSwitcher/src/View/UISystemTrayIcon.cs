/*
 * Shows the application's notification-area icon through the Win32 Shell_NotifyIcon call, choosing
 * the image from dock state, display topology, view mode and orientation. Install and update first
 * set the image on a WinForms NotifyIcon whose Icon and Text are what the shell receives; install
 * also sets the localized hover text. They then queue a worker thread that builds a
 * NOTIFYICONDATA, reads the handle, icon and text on the WPF UI thread, and adds or modifies the
 * icon. Each queued thread joins its predecessor, so tray changes apply in call order. Every call
 * identifies the icon by the same GUID.
 */
using System;
using System.Linq;
using ModeSwitcher.Utilities;
using ModeSwitcher.Model;
using System.Drawing;
using System.Windows.Forms;
using ModeSwitcher.Properties;
using static ModeSwitcher.Utilities.Win32;
using System.Runtime.InteropServices;
using static ModeSwitcher.Utilities.Win32.NotifyIcon;
using System.Windows;
using System.Threading;

namespace ModeSwitcher.View
{
    public class UISystemTrayIcon
    {
        // Fixed GUID for icon
        private string IconGUID = "da23bf77f1514d15a0397cd0b41c17be";

        // Application window handle
        IntPtr _appHandle { get; set; }



        /// <summary>
        /// The icon's callback message is WM_APP + 1, delivered to the window in _appHandle.
        /// </summary>
        private const uint WM_APP = 0x8000; //32768

        //Systray icon and data
        private System.Windows.Forms.NotifyIcon _notifyIcon;
        private enum IconUpdateMode
        {
            Add = 0,
            Delete = 1,
            Update = 2
        };
        /// <summary>
        /// Only the queued worker threads write this field, and since each joins the one before it,
        /// they never fill it concurrently.
        /// </summary>
        ModeSwitcher.Utilities.Win32.NotifyIcon.NOTIFYICONDATA _notifyIconData;

        // Last started tray update thread, so updates run one after another in order
        private Thread _lastSystemTrayThread;
        /// <summary>
        /// The lock makes reading the previous thread, storing the new one and starting it a single
        /// step, so two callers cannot chain onto the same predecessor.
        /// </summary>
        private readonly object _systemTrayThreadLock = new object();

        #region Core methods

        public UISystemTrayIcon(IntPtr appHandle)
        {
            this._appHandle = appHandle;
            this._notifyIcon = new System.Windows.Forms.NotifyIcon();
        }

        public void UpdateNotifyIcon()
        {
            SetNotifyIcon();
            InitUpdateSystrayNotifyIcon(IconUpdateMode.Update);
        }

        /// <summary>
        /// Only NIF_GUID is set, because the shell needs just the identifier to remove the icon.
        /// This runs immediately on the calling thread and is not chained after queued add or
        /// update threads.
        /// </summary>
        public void DeleteNotifyIcon()
        {
            NOTIFYICONDATA iconData = new NOTIFYICONDATA();
            iconData.cbSize = (uint)Marshal.SizeOf(iconData);
            iconData.uFlags = NIF.NIF_GUID;
            iconData.guidItem = new Guid(IconGUID);


            Shell_NotifyIcon(NIM.NIM_DELETE, ref iconData);
        }

        /// <summary>
        /// The image and hover text must be set before the worker thread is queued, since that
        /// thread copies both; UpdateNotifyIcon does not reset the text.
        /// </summary>
        public void InstallNotifyIcon()
        {
            SetNotifyIcon();
            SetIconLanguage();
            InitUpdateSystrayNotifyIcon(IconUpdateMode.Add);
        }

        #endregion

        #region SystemTrayNotify

        void InitUpdateSystrayNotifyIcon(IconUpdateMode updateMode)
        {
            Thread previousSystemTrayThread;
            Thread tempSystemTrayThread;
            lock (_systemTrayThreadLock)
            {
            previousSystemTrayThread = _lastSystemTrayThread;
            tempSystemTrayThread = new Thread(new ThreadStart(delegate () {
                // Waiting for the previous tray thread keeps the order of add and modify calls;
                // the first call has nothing to wait for.
                if (previousSystemTrayThread != null)
                    previousSystemTrayThread.Join();
                _notifyIconData = new NOTIFYICONDATA();
                _notifyIconData.cbSize = (uint)Marshal.SizeOf(_notifyIconData);
                _notifyIconData.uID = 0;
                _notifyIconData.uFlags = NIF.NIF_MESSAGE | NIF.NIF_ICON | NIF.NIF_TIP | NIF.NIF_GUID;
                _notifyIconData.uCallbackMessage = WM_APP + 1;
                _notifyIconData.guidItem = new Guid(IconGUID);

                // Read icon data on the UI thread
                System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
                {
                    _notifyIconData.hWnd = this._appHandle;
                    _notifyIconData.hIcon = _notifyIcon.Icon.Handle;
                    _notifyIconData.szTip = _notifyIcon.Text;
                });

                if (updateMode == IconUpdateMode.Update)
                    Shell_NotifyIcon(NIM.NIM_MODIFY, ref _notifyIconData);

                else if (updateMode == IconUpdateMode.Add)

                    Shell_NotifyIcon(NIM.NIM_ADD, ref _notifyIconData);
            }));
            _lastSystemTrayThread = tempSystemTrayThread;
            tempSystemTrayThread.Start();
            }
            
        }

        // Update tray icon
        private void SetNotifyIcon()
        {
            // The first matching rule wins. Docked gives the full clamshell icon. A non-primary or
            // duplicated embedded display picks by the system screen orientation (Angle0 means
            // clamshell). A split view mode picks the split icons by sensor orientation. Anything
            // else picks the full icons the same way.
            try
            {

                if (_notifyIcon != null)
                {

                    DeviceSensorOrientations currentorientation = DeviceEmbeddedDisplay.CurrentOrientation;


                    if (DatabaseDeviceStatus.Instance.DockStatus == DockingStates.Docked)
                    {
                        //Docked
                        _notifyIcon.Icon = Resources.Clamshell_full;


                    }
                    else if (!DeviceEmbeddedDisplay.IsPrimary || DeviceEmbeddedDisplay.IsTopologyDuplicate)
                    {
                        //STA or Clone
                        if (SystemInformation.ScreenOrientation == System.Windows.Forms.ScreenOrientation.Angle0)
                        {
                            _notifyIcon.Icon = Resources.Clamshell_full;
                        }
                        else
                        {
                            _notifyIcon.Icon = Resources.Book_full;
                        }
                    }
                    else if (DatabaseSettings.Instance.SelectedViewMode == ViewModes.Split ||
                            DatabaseSettings.Instance.SelectedViewMode == ViewModes.SplitFlipped)
                    {
                        //Updated with Sensor detection
                        if (currentorientation == DeviceSensorOrientations.Landscape ||
                            DeviceSensorOrientations.PortraitFlipped == currentorientation)


                        {
                            _notifyIcon.Icon = Resources.Clamshell_split;

                        }
                        else
                        {
                            _notifyIcon.Icon = Resources.Book_split;
                        }
                    }
                    else
                    {
                        if (currentorientation == DeviceSensorOrientations.Landscape ||
                            DeviceSensorOrientations.PortraitFlipped == currentorientation)
                        {
                            _notifyIcon.Icon = Resources.Clamshell_full;

                        }
                        else
                        {
                            _notifyIcon.Icon = Resources.Book_full;
                        }
                    }

                }
            }
            catch
            {
                // Any exception while choosing the image is logged and swallowed, so _notifyIcon
                // keeps its previous icon.
                LogCodess.LOG_ERROR(LogCodess.ERROR_CODE.SYSTEM_TRAY_ICON_SET_FAILED);
            }
        }

        private void SetIconLanguage()
        {

            // For a culture name containing zh-HK, the UI culture is copied from the culture so
            // the hover text resource is looked up in that language.
            if (System.Threading.Thread.CurrentThread.CurrentCulture.ToString().Contains("zh-HK"))
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            }
            _notifyIcon.Text = Resources.MODE_SWITCHER_HOVER;

        }

        /// <summary>
        /// The console label is fixed text; the actual refresh is delegated to
        /// ModelUtility.RefreshTrayArea.
        /// </summary>
        public void RefreshSystrayNotifyIcon()
        {
            Console.WriteLine("DestroySystrayNotifyIcon".ToUpper());
            ModelUtility.RefreshTrayArea();
        }

        #endregion

    }
}
