/*
 * Reads and sets a display's mode (resolution and rotation) through the OS display settings.
 */
using System.Runtime.InteropServices;
using ModeSwitcher.Utilities;

namespace ModeSwitcher.ControlPanel
{
    public static class OsDisplayMode
    {
        private const int ENUM_CURRENT_SETTINGS = -1;
        private const int DM_DISPLAYORIENTATION = 0x80;
        private const int DM_PELSWIDTH = 0x80000;
        private const int DM_PELSHEIGHT = 0x100000;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmDeviceName;
            public short dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
            public int dmFields, dmPositionX, dmPositionY, dmDisplayOrientation, dmDisplayFixedOutput;
            public short dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
            public int dmICMMethod, dmICMIntent, dmMediaType, dmDitherType, dmReserved1, dmReserved2, dmPanningWidth, dmPanningHeight;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int ChangeDisplaySettingsEx(string deviceName, ref DEVMODE devMode, System.IntPtr hwnd, DisplaySettingsFlags flags, System.IntPtr lParam);

        /// <summary>
        /// The display's current width and height in pixels and its rotation (0, 90, 180, 270 degrees as 0 to 3).
        /// </summary>
        public static bool GetCurrentMode(string deviceName, out int width, out int height, out DeviceSensorOrientations orientation)
        {
            var mode = new DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)) };
            bool found = EnumDisplaySettings(deviceName, ENUM_CURRENT_SETTINGS, ref mode);
            width = mode.dmPelsWidth;
            height = mode.dmPelsHeight;
            orientation = (DeviceSensorOrientations)mode.dmDisplayOrientation;
            return found;
        }

        public static bool SetMode(string deviceName, int width, int height, DeviceSensorOrientations orientation)
        {
            var mode = new DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)) };
            if (!EnumDisplaySettings(deviceName, ENUM_CURRENT_SETTINGS, ref mode))
                return false;
            mode.dmPelsWidth = width;
            mode.dmPelsHeight = height;
            mode.dmDisplayOrientation = (int)orientation;
            mode.dmFields = DM_PELSWIDTH | DM_PELSHEIGHT | DM_DISPLAYORIENTATION;
            return 0 == ChangeDisplaySettingsEx(deviceName, ref mode, System.IntPtr.Zero, DisplaySettingsFlags.CDS_UPDATEREGISTRY, System.IntPtr.Zero);
        }
    }
}
