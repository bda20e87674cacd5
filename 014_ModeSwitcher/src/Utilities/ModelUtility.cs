/*
 * Static helpers that drive the Windows shell and the WPF UI. Some work on shared state: the
 * thumbnail window held by DatabaseDeviceStatus, the view mode in DatabaseSettings and the app
 * count in DatabaseExternalAppDetails. Others go straight to Win32: synthetic key presses through
 * SendInput, which CloseWindowsStartButton uses to dismiss Start or Search, a broadcast post, and
 * a mouse-move sweep over the tray toolbar. The last helper is a bounded wait that brings the
 * display in line with the keyboard dock state.
 */
using ModeSwitcher.Model;
using static ModeSwitcher.Utilities.Win32;
using System;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using static ModeSwitcher.ControlPanel.OsDisplayMode;
using static ModeSwitcher.Utilities.LogCodess;
using static ModeSwitcher.Model.DatabaseDeviceStatus;

namespace ModeSwitcher.Utilities
{
    public class ModelUtility
    {
        public static void DisposeThumbnail()
        {
            DatabaseDeviceStatus databaseDeviceStatus = DatabaseDeviceStatus.Instance;

            if (databaseDeviceStatus.ThumbnaiWindowInstance != null)
            {
                try
                {
                    // The window is closed and cleared on the UI thread, because a WPF window can
                    // only be touched there. An exception inside Invoke reaches the catch and
                    // leaves the reference set.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        databaseDeviceStatus.ThumbnaiWindowInstance.Close();
                        databaseDeviceStatus.ThumbnaiWindowInstance = null;
                    });
                }
                catch
                {
                    LOG_ERROR(ERROR_CODE.THUMBNAIL_UI_CLOSING_FAILED);
                }
            }
        }

        public static void CloseWindowsStartButton()
        {
            // Single view mode skips the foreground check entirely.
            if (DatabaseSettings.Instance.SelectedViewMode == ViewModes.Single)
            {
                return;
            }

            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    IntPtr activeWindowHandle = NativeMethods.GetForegroundWindow();
                    string processName = ExternalApplication.GetProcessName(activeWindowHandle);

                    // Pressing and releasing the left Windows key shuts the open Start or Search
                    // surface. If either key call throws, Invoke passes the exception on and it is
                    // logged below.
                    if (("SearchApp" == processName) || ("StartMenuExperienceHost" == processName))
                    {
                        FireKeyDown((int)WindowsVirtualKey.VK_LWIN);
                        FireKeyUp((int)WindowsVirtualKey.VK_LWIN);
                    }
                });
            }
            catch
            {
                LOG_ERROR(ERROR_CODE.OS_START_MENU_CLOSE_FAILED);
            }
        }

        public static void SendOSPostMessage(uint msg)
        {
            // 0xffff is HWND_BROADCAST, so the message is queued for every top-level window and
            // the call returns without waiting; its result is ignored.
            _ = NativeMethods.PostMessage((IntPtr)0xffff, msg, IntPtr.Zero, IntPtr.Zero);
        }

        public static void FireKeyDown(int keyCode)
        {
            TypeINPUT structInput = new TypeINPUT
            {
                Type = NativeMethods.INPUT_KEYBOARD
            };
            // wVk alone names the key. Scan code 0 and flags 0 make this a key-down, and time 0
            // lets the system stamp the event.
            structInput.Data.Keyboard = new KEYBDINPUT();
            structInput.Data.Keyboard.wVk = (short)keyCode;
            structInput.Data.Keyboard.wScan = 0;
            structInput.Data.Keyboard.dwFlags = 0;
            structInput.Data.Keyboard.time = 0;
            structInput.Data.Keyboard.dwExtraInfo = IntPtr.Zero;

            TypeINPUT[] inputs = { structInput };

            // SendInput returns how many events it inserted, so 0 for this one-element array means
            // the input was not inserted. The plain Exception thrown here must be caught by the
            // caller.
            uint result = NativeMethods.SendInput(1, inputs, Marshal.SizeOf(typeof(TypeINPUT)));
            if (result == 0)
            {
                LOG_WARNING(WARNING_CODE.SEND_OS_KEY_DOWN_FAILED);
                throw new Exception();
            }
        }

        public static void FireKeyUp(int keyCode)
        {
            TypeINPUT structInput = new TypeINPUT
            {
                Type = NativeMethods.INPUT_KEYBOARD
            };
            structInput.Data.Keyboard = new KEYBDINPUT();
            structInput.Data.Keyboard.wVk = (short)keyCode;
            structInput.Data.Keyboard.wScan = 0;
            // KEYEVENTF_KEYUP is the only difference from FireKeyDown and turns the same event
            // into a release.
            structInput.Data.Keyboard.dwFlags = NativeMethods.KEYEVENTF_KEYUP;
            structInput.Data.Keyboard.time = 0;
            structInput.Data.Keyboard.dwExtraInfo = IntPtr.Zero;

            TypeINPUT[] inputs = { structInput };

            uint result = NativeMethods.SendInput(1, inputs, Marshal.SizeOf(typeof(TypeINPUT)));
            if (result == 0)
            {
                LOG_WARNING(WARNING_CODE.SEND_OS_KEY_UP_FAILED);
                throw new Exception();
            }
        }

        public static AutomationElement GetElementParentWindow(AutomationElement element)
        {
            AutomationElement parent = element;

            try
            {
                // The walk starts at the element itself, so an element already of class
                // ApplicationFrameWindow is returned unchanged. Running past the top of the tree
                // yields null.
                while (!parent.Current.ClassName.Equals("ApplicationFrameWindow"))
                {
                    parent = TreeWalker.ControlViewWalker.GetParent(parent);
                    if (parent == null)
                    {
                        return null;
                    }
                }

                return parent;
            }
            catch (ElementNotAvailableException)
            {
                // An element that disappears mid-walk is logged and gives null. Other exceptions,
                // and a null element, are not caught here.
                LOG_WARNING(WARNING_CODE.EXT_APP_GET_PARENT_ELEMENT_FAILED);
            }

            return null;
        }

        public static bool IsShowThumbnail()
        {
            DatabaseExternalAppDetails databaseExternalAppDetails = DatabaseExternalAppDetails.Instance;
            DatabaseSettings databaseSettings = DatabaseSettings.Instance;

            // True only when three conditions hold: the view is not Single, there are at least two
            // external apps, and no thumbnail app is chosen yet. For example, split view with 2
            // apps and none chosen gives true, while 1 app gives false.
            if (ViewModes.Single == databaseSettings.SelectedViewMode)
            {
                return false;
            }

            if (databaseExternalAppDetails.ExtAppCount <= 1)
            {
                return false;
            }

            if (databaseExternalAppDetails.GetSelectedThumnailApp() != null)
            {
                return false;
            }

            return true;
        }

        public static void RefreshTrayArea()
        {
            // Descends the shell tray window hierarchy by class name down to the notification
            // toolbar.
            IntPtr systemTrayContainerHandle = NativeMethods.FindWindow("Shell_TrayWnd", null);
            IntPtr systemTrayHandle = NativeMethods.FindWindowEx(systemTrayContainerHandle, IntPtr.Zero, "TrayNotifyWnd", null);
            IntPtr sysPagerHandle = NativeMethods.FindWindowEx(systemTrayHandle, IntPtr.Zero, "SysPager", null);
            IntPtr notificationAreaHandle = NativeMethods.FindWindowEx(sysPagerHandle, IntPtr.Zero, "ToolbarWindow32", "Notification Area");

            // When the toolbar with that title is not found, the alternate title is tried and the
            // overflow window's toolbar is swept as well.
            if (notificationAreaHandle == IntPtr.Zero)
            {
                notificationAreaHandle = NativeMethods.FindWindowEx(sysPagerHandle, IntPtr.Zero, "ToolbarWindow32", "User Promoted Notification Area");
                IntPtr notifyIconOverflowWindowHandle = NativeMethods.FindWindow("NotifyIconOverflowWindow", null);
                IntPtr overflowNotificationAreaHandle = NativeMethods.FindWindowEx(notifyIconOverflowWindowHandle, IntPtr.Zero, "ToolbarWindow32", "Overflow Notification Area");
                RefreshTrayArea(overflowNotificationAreaHandle);

            }
            RefreshTrayArea(notificationAreaHandle);
        }


        private static void RefreshTrayArea(IntPtr windowHandle)
        {
            RECT rect;
            NativeMethods.GetClientRect(windowHandle, out rect);
            // Sends a mouse move every 5 pixels over the client area, with y in the high word of
            // lParam and x in the low word. For example, x=10, y=5 gives (5<<16)+10 = 327690. A
            // 100 by 40 area takes 20 by 8 = 160 synchronous SendMessage calls.
            for (int x = 0; x < rect.right; x += 5)
                for (int y = 0; y < rect.bottom; y += 5)
                    _ = NativeMethods.SendMessage(windowHandle, NativeMethods.WM_MOUSEMOVE, 0, (y << 16) + x);
        }

        public static void SetLarkScreenSize(bool isFromDisplaySettingsChanged = false)
        {
            int keyboardAttackState = NativeMethods.GetDeviceDockState(true);
            // A value of 1 takes the docked path; any other value takes the undocked one.
            if (1 == keyboardAttackState)
            {
                // At most three passes of up to 1000 ms each, ending as soon as the display
                // reports docked. Timeouts on the first two passes are warnings and on the third
                // (timeout 2000) an error. SetScreenToDockDisplay runs after each pass even when
                // the wait timed out, and not at all if the display was already docked.
                for (int timeout = 0; !DeviceEmbeddedDisplay.IsDocked && timeout < 3000; timeout += 1000)
                {
                    bool spinWaitSuccessful = SpinWait.SpinUntil(() => DeviceEmbeddedDisplay.IsDocked, 1000);
                    if (!spinWaitSuccessful)
                    {
                        if (timeout < 2000)
                        {
                            LOG_WARNING(WARNING_CODE.SET_LARKSCREEN_DOCKRES_CHECK_SPIN_WAIT_TIMEOUT_REACHED);
                        }
                        else
                        {
                            LOG_ERROR(ERROR_CODE.SET_LARKSCREEN_DOCKRES_CHECK_SPIN_WAIT_TIMEOUT_REACHED);
                        }
                    }

                    DeviceEmbeddedDisplay.SetScreenToDockDisplay();
                }
                // Both status fields are set to Docked whether or not the display caught up within
                // the passes.
                DatabaseDeviceStatus.Instance.DockStatus = DockingStates.Docked;
                DatabaseDeviceStatus.Instance.ScreenViewModeDockStatus = DockingStates.Docked;
            }
            else
            {
                // Mirrors the docked path, waiting for the display to report undocked and then
                // setting both status fields to Undocked.
                for (int timeout = 0; DeviceEmbeddedDisplay.IsDocked && timeout < 3000; timeout += 1000)
                {
                    bool spinWaitSuccessful = SpinWait.SpinUntil(() => !DeviceEmbeddedDisplay.IsDocked, 1000);
                    if (!spinWaitSuccessful)
                    {
                        if (timeout < 2000)
                        {
                            LOG_WARNING(WARNING_CODE.SET_LARKSCREEN_UNDOCKRES_CHECK_SPIN_WAIT_TIMEOUT_REACHED);
                        }
                        else
                        {
                            LOG_ERROR(ERROR_CODE.SET_LARKSCREEN_UNDOCKRES_CHECK_SPIN_WAIT_TIMEOUT_REACHED);
                        }
                    }

                    DeviceEmbeddedDisplay.SetScreenToUndockDisplay();
                }
                DatabaseDeviceStatus.Instance.DockStatus = DockingStates.Undocked;
                DatabaseDeviceStatus.Instance.ScreenViewModeDockStatus = DockingStates.Undocked;
            }
        }
    }
}
