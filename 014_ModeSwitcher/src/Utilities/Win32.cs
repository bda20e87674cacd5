/*
 * The native declarations the app calls: user32 (windows, input, messages), dwmapi (frame
 * bounds, cloaking, live thumbnails), shell32 (tray icon), the display topology, and the device's
 * sensor and dock library with the callbacks it raises.
 */
using System;
using System.Runtime.InteropServices;

namespace ModeSwitcher.Utilities
{
    public static class Win32
    {
        public const string SensorDockDll = "DeviceSensorDock.dll";

        public delegate bool EnumWindowsDelegate(IntPtr hWnd, IntPtr lParam);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DockStateDelegate(int dockState);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DockDelegate(int dockInterruptState);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ModeDelegate(DeviceModes mode);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OrientationDelegate();

        // Kept here so the garbage collector does not free a callback the native library still holds.
        public static DockStateDelegate dockStateDelegate;
        public static DockDelegate dockDelegate;
        public static ModeDelegate modeDelegate;
        public static OrientationDelegate orientationDelegate;

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left, top, right, bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }
        }

        public struct APPWINDOWINFO
        {
            public IntPtr source, destination, thumbnail;
            public int left, top, right, bottom;
            public string AppName;
            public object frame;
        }

        [Flags]
        public enum ThumbnailFlags
        {
            RectDestination = 0x1,
            RectSource = 0x2,
            Opacity = 0x4,
            Visible = 0x8,
            SourceClientAreaOnly = 0x10
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ThumbnailProperties
        {
            public ThumbnailFlags Flags;
            public RECT Destination;
            public RECT Source;
            public byte Opacity;
            [MarshalAs(UnmanagedType.Bool)] public bool Visible;
            [MarshalAs(UnmanagedType.Bool)] public bool SourceClientAreaOnly;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct KEYBDINPUT
        {
            public short wVk;
            public short wScan;
            public uint dwFlags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Explicit)]
        public struct InputUnion
        {
            [FieldOffset(0)] public KEYBDINPUT Keyboard;
            [FieldOffset(0)] private MouseSpace _mouse;

            [StructLayout(LayoutKind.Sequential)]
            private struct MouseSpace { public int dx, dy, mouseData, dwFlags, time; public IntPtr dwExtraInfo; }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct TypeINPUT
        {
            public uint Type;
            public InputUnion Data;
        }

        public enum DISPLAYCONFIG_TOPOLOGY_ID : uint
        {
            DISPLAYCONFIG_TOPOLOGY_NONE = 0,
            DISPLAYCONFIG_TOPOLOGY_INTERNAL = 0x1,
            DISPLAYCONFIG_TOPOLOGY_CLONE = 0x2,
            DISPLAYCONFIG_TOPOLOGY_EXTEND = 0x4,
            DISPLAYCONFIG_TOPOLOGY_EXTERNAL = 0x8
        }

        [Flags]
        public enum WindowStyles : uint
        {
            WS_MAXIMIZEBOX = 0x00010000,
            WS_THICKFRAME = 0x00040000,
            WS_MAXIMIZE = 0x01000000,
            WS_MINIMIZE = 0x20000000
        }

        public enum DWMWINDOWATTRIBUTE
        {
            ExtendedFrameBounds = 9,
            Cloaked = 14
        }

        public enum GetWindowLongFlags
        {
            GWL_STYLE = -16
        }

        public enum ShowWindowCommands
        {
            SW_MAXIMIZE = 3,
            SW_SHOWMINIMIZED = 2,
            SW_RESTORE = 9
        }

        public enum WindowsVirtualKey
        {
            VK_LWIN = 0x5B
        }

        public enum DWMResult
        {
            S_OK = 0
        }

        public static class NativeMethods
        {
            public const uint INPUT_KEYBOARD = 1;
            public const uint KEYEVENTF_KEYUP = 0x0002;
            public const uint WM_MOUSEMOVE = 0x0200;
            private const uint QDC_DATABASE_CURRENT = 0x4;

            [DllImport("user32.dll")]
            public static extern bool EnumWindows(EnumWindowsDelegate lpEnumFunc, IntPtr lParam);
            [DllImport("user32.dll")]
            public static extern IntPtr GetForegroundWindow();
            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            public static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowTitle);
            [DllImport("user32.dll")]
            public static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);
            [DllImport("user32.dll")]
            public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
            [DllImport("user32.dll")]
            public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            public static extern int GetWindowTextLength(IntPtr hWnd);
            [DllImport("user32.dll")]
            public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int processId);
            [DllImport("user32.dll")]
            public static extern bool IsWindowVisible(IntPtr hWnd);
            [DllImport("user32.dll")]
            public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
            [DllImport("user32.dll")]
            public static extern uint SendInput(uint nInputs, TypeINPUT[] pInputs, int cbSize);
            [DllImport("user32.dll")]
            public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, int wParam, int lParam);
            [DllImport("user32.dll")]
            public static extern bool SetForegroundWindow(IntPtr hWnd);
            [DllImport("user32.dll")]
            public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, int uFlags);
            [DllImport("user32.dll")]
            public static extern bool ShowWindow(IntPtr hWnd, ShowWindowCommands nCmdShow);
            [DllImport("user32.dll")]
            private static extern int GetDisplayConfigBufferSizes(uint flags, out uint numPathArrayElements, out uint numModeInfoArrayElements);
            [DllImport("user32.dll")]
            private static extern int QueryDisplayConfig(uint flags, ref uint numPathArrayElements, byte[] pathArray, ref uint numModeInfoArrayElements, byte[] modeInfoArray, out DISPLAYCONFIG_TOPOLOGY_ID currentTopologyId);

            [DllImport("dwmapi.dll")]
            public static extern int DwmGetWindowAttribute(IntPtr hwnd, int dwAttribute, ref int pvAttribute, int cbAttribute);
            [DllImport("dwmapi.dll")]
            public static extern int DwmGetWindowAttribute(IntPtr hwnd, int dwAttribute, out RECT pvAttribute, int cbAttribute);
            [DllImport("dwmapi.dll")]
            public static extern DWMResult DwmRegisterThumbnail(IntPtr dest, IntPtr src, out IntPtr thumb);
            [DllImport("dwmapi.dll")]
            public static extern int DwmUnregisterThumbnail(IntPtr thumb);
            [DllImport("dwmapi.dll")]
            public static extern int DwmUpdateThumbnailProperties(IntPtr hThumb, ref ThumbnailProperties props);

            /// <summary>
            /// The current display topology (internal, clone, extend, external) from the OS display database.
            /// </summary>
            public static DISPLAYCONFIG_TOPOLOGY_ID GetScreenTopology()
            {
                DISPLAYCONFIG_TOPOLOGY_ID topology = DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_NONE;
                if (GetDisplayConfigBufferSizes(QDC_DATABASE_CURRENT, out uint paths, out uint modes) != 0)
                    return topology;
                // DISPLAYCONFIG_PATH_INFO is 72 bytes, DISPLAYCONFIG_MODE_INFO 64 bytes.
                var pathArray = new byte[paths * 72];
                var modeArray = new byte[modes * 64];
                QueryDisplayConfig(QDC_DATABASE_CURRENT, ref paths, pathArray, ref modes, modeArray, out topology);
                return topology;
            }

            [DllImport(SensorDockDll)]
            public static extern int GetDeviceDockState(bool refresh);
            [DllImport(SensorDockDll)]
            public static extern void DeviceDockState(DockStateDelegate callback);
            [DllImport(SensorDockDll)]
            public static extern void DeviceDock(DockDelegate callback);
            [DllImport(SensorDockDll)]
            public static extern void RegisterOrientationChangeEvent(OrientationDelegate callback);
            [DllImport(SensorDockDll)]
            public static extern void RegisterModeChangeEvent(ModeDelegate callback);
            [DllImport(SensorDockDll)]
            public static extern void UnregisterEventHandler();
            [DllImport(SensorDockDll)]
            public static extern void StopDockDeviceCallback();
        }

        public static class NotifyIcon
        {
            [Flags]
            public enum NIF : uint
            {
                NIF_MESSAGE = 0x01,
                NIF_ICON = 0x02,
                NIF_TIP = 0x04,
                NIF_GUID = 0x20
            }

            public enum NIM : uint
            {
                NIM_ADD = 0,
                NIM_MODIFY = 1,
                NIM_DELETE = 2
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct NOTIFYICONDATA
            {
                public uint cbSize;
                public IntPtr hWnd;
                public uint uID;
                public NIF uFlags;
                public uint uCallbackMessage;
                public IntPtr hIcon;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string szTip;
                public uint dwState;
                public uint dwStateMask;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string szInfo;
                public uint uVersion;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string szInfoTitle;
                public uint dwInfoFlags;
                public Guid guidItem;
                public IntPtr hBalloonIcon;
            }

            [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
            public static extern bool Shell_NotifyIcon(NIM dwMessage, ref NOTIFYICONDATA lpData);
        }
    }
}
