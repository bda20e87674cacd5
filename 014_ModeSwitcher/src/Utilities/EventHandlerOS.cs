/*
 * Collects the OS events the app reacts to and hands each on as a WindowOSEventArgs through
 * EventRedirectToMainWindowModel: tray icon mouse messages and display on/off broadcasts sent to
 * the main window, SystemEvents (display settings, power, session, user preferences), WinEvent
 * hooks for other apps' windows (opened, closed, restored, focus) and a WMI watch on the OS
 * tablet-mode registry value.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Interop;
using Microsoft.Win32;

namespace ModeSwitcher.Utilities
{
    public class EventHandlerOS
    {
        public static event EventHandler EventRedirectToMainWindowModel;

        private const int WM_APP_NOTIFYICON = 0x8000 + 1;
        private const int WM_POWERBROADCAST = 0x0218;
        private const int PBT_POWERSETTINGCHANGE = 0x8013;
        private const uint EVENT_SYSTEM_FOREGROUND = 0x0003;
        private const uint EVENT_SYSTEM_MINIMIZEEND = 0x0017;
        private const uint EVENT_OBJECT_DESTROY = 0x8001;
        private const uint EVENT_OBJECT_SHOW = 0x8002;
        private const uint WINEVENT_OUTOFCONTEXT_SKIPOWNPROCESS = 0x0002;
        private static readonly Guid GUID_CONSOLE_DISPLAY_STATE = new Guid("6fe69556-704a-47a0-8f24-c28d936fda47");

        private delegate void WinEventDelegate(IntPtr hook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint thread, uint time);

        private readonly WinEventDelegate _winEventCallback;
        private HwndSource _source;
        private IntPtr _powerNotify = IntPtr.Zero;
        private IntPtr[] _winEventHooks = new IntPtr[0];
        private ManagementEventWatcher _tabletModeWatcher;

        public EventHandlerOS()
        {
            _winEventCallback = OnWinEvent;
        }

        public void RegisterApplicationEvents(IntPtr hwnd)
        {
            _source = HwndSource.FromHwnd(hwnd);
            _source?.AddHook(WndProc);
            Guid displayState = GUID_CONSOLE_DISPLAY_STATE;
            _powerNotify = RegisterPowerSettingNotification(hwnd, ref displayState, 0);

            SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
            SystemEvents.DisplaySettingsChanging += OnDisplaySettingsChanging;
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
            SystemEvents.SessionSwitch += OnSessionSwitch;
            SystemEvents.SessionEnded += OnSessionEnded;
            SystemEvents.UserPreferenceChanged += OnUserPreferenceChanged;
            SystemEvents.EventsThreadShutdown += OnEventsThreadShutdown;

            _winEventHooks = new[]
            {
                SetWinEventHook(EVENT_SYSTEM_FOREGROUND, EVENT_SYSTEM_FOREGROUND, IntPtr.Zero, _winEventCallback, 0, 0, WINEVENT_OUTOFCONTEXT_SKIPOWNPROCESS),
                SetWinEventHook(EVENT_SYSTEM_MINIMIZEEND, EVENT_SYSTEM_MINIMIZEEND, IntPtr.Zero, _winEventCallback, 0, 0, WINEVENT_OUTOFCONTEXT_SKIPOWNPROCESS),
                SetWinEventHook(EVENT_OBJECT_DESTROY, EVENT_OBJECT_SHOW, IntPtr.Zero, _winEventCallback, 0, 0, WINEVENT_OUTOFCONTEXT_SKIPOWNPROCESS)
            };

            string sid = WindowsIdentity.GetCurrent().User?.Value;
            _tabletModeWatcher = new ManagementEventWatcher(new WqlEventQuery(
                "SELECT * FROM RegistryValueChangeEvent WHERE Hive='HKEY_USERS' AND KeyPath='" + sid
                + "\\\\SOFTWARE\\\\Microsoft\\\\Windows\\\\CurrentVersion\\\\ImmersiveShell' AND ValueName='TabletMode'"));
            _tabletModeWatcher.EventArrived += new EventArrivedEventHandler(MainWindow.TabletModeChanged);
            _tabletModeWatcher.Start();
        }

        public void UnregisterEvents()
        {
            _source?.RemoveHook(WndProc);
            if (IntPtr.Zero != _powerNotify)
            {
                UnregisterPowerSettingNotification(_powerNotify);
                _powerNotify = IntPtr.Zero;
            }

            SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
            SystemEvents.DisplaySettingsChanging -= OnDisplaySettingsChanging;
            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
            SystemEvents.SessionSwitch -= OnSessionSwitch;
            SystemEvents.SessionEnded -= OnSessionEnded;
            SystemEvents.UserPreferenceChanged -= OnUserPreferenceChanged;
            SystemEvents.EventsThreadShutdown -= OnEventsThreadShutdown;

            foreach (IntPtr hook in _winEventHooks)
            {
                UnhookWinEvent(hook);
            }
            _winEventHooks = new IntPtr[0];

            _tabletModeWatcher?.Stop();
            _tabletModeWatcher = null;
        }

        private static void Raise(WindowOSEvents osEvent, IntPtr hwnd, int subEvent = 0)
        {
            EventRedirectToMainWindowModel?.Invoke(null, new WindowOSEventArgs(osEvent, hwnd, subEvent));
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (WM_APP_NOTIFYICON == msg)
            {
                Raise(WindowOSEvents.Application_MouseEvent, hwnd, (int)((long)lParam & 0xFFFF));
            }
            else if (WM_POWERBROADCAST == msg && PBT_POWERSETTINGCHANGE == (int)wParam)
            {
                // POWERBROADCAST_SETTING: the setting's GUID, the data length, then the data (0 = display off).
                int displayState = Marshal.ReadInt32(lParam, 20);
                Raise(0 == displayState ? WindowOSEvents.OS_DisplayOff : WindowOSEvents.OS_DisplayOn, hwnd, displayState);
            }
            return IntPtr.Zero;
        }

        private void OnWinEvent(IntPtr hook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint thread, uint time)
        {
            // Only whole windows (OBJID_WINDOW, no child element).
            if (0 != idObject || 0 != idChild || IntPtr.Zero == hwnd)
            {
                return;
            }
            switch (eventType)
            {
                case EVENT_SYSTEM_FOREGROUND: Raise(WindowOSEvents.Window_FocusChanged, hwnd); break;
                case EVENT_SYSTEM_MINIMIZEEND: Raise(WindowOSEvents.Window_Restored, hwnd); break;
                case EVENT_OBJECT_DESTROY: Raise(WindowOSEvents.Window_Closed, hwnd); break;
                case EVENT_OBJECT_SHOW: Raise(WindowOSEvents.Window_Opened, hwnd); break;
            }
        }

        private void OnDisplaySettingsChanged(object sender, EventArgs e) => Raise(WindowOSEvents.OS_DisplaySettingsChanged, IntPtr.Zero);
        private void OnDisplaySettingsChanging(object sender, EventArgs e) => Raise(WindowOSEvents.OS_DisplaySettingsChanging, IntPtr.Zero);
        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e) => Raise(WindowOSEvents.OS_PowerModeChanged, IntPtr.Zero, (int)e.Mode);
        private void OnSessionSwitch(object sender, SessionSwitchEventArgs e) => Raise(WindowOSEvents.OS_SessionSwitch, IntPtr.Zero, (int)e.Reason);
        private void OnSessionEnded(object sender, SessionEndedEventArgs e) => Raise(WindowOSEvents.OS_SessionEnd, IntPtr.Zero, (int)e.Reason);
        private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e) => Raise(WindowOSEvents.OS_UserPreferenceChanged, IntPtr.Zero, (int)e.Category);
        private void OnEventsThreadShutdown(object sender, EventArgs e) => Raise(WindowOSEvents.OS_EventsThreadShutdown, IntPtr.Zero);

        [DllImport("user32.dll")]
        private static extern IntPtr RegisterPowerSettingNotification(IntPtr hRecipient, [In] ref Guid powerSettingGuid, int flags);

        [DllImport("user32.dll")]
        private static extern bool UnregisterPowerSettingNotification(IntPtr handle);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWinEventHook(uint eventMin, uint eventMax, IntPtr hmodWinEventProc, WinEventDelegate callback, uint idProcess, uint idThread, uint flags);

        [DllImport("user32.dll")]
        private static extern bool UnhookWinEvent(IntPtr hook);
    }
}
