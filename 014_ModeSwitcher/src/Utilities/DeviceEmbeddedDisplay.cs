/*
 * The device's embedded display: which screen it is, its mode (resolution, rotation, docked
 * resolution), whether it is primary, the display topology and the DPI scaling. GetUpdates
 * re-reads the state; IsDocked, PhysicalWidth and PhysicalHeight read the current mode each time.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ModeSwitcher.ControlPanel;
using static ModeSwitcher.Utilities.LogCodess;
using static ModeSwitcher.Utilities.Win32;

namespace ModeSwitcher.Utilities
{
    public static class DeviceEmbeddedDisplay
    {
        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;
        private static string _deviceName;

        public static DeviceSensorOrientations CurrentOrientation { get; private set; } = DeviceSensorOrientations.Portrait;
        public static bool IsPrimary { get; private set; } = true;
        public static bool IsLidOpened { get; private set; } = true;
        public static bool IsTopologyDuplicate { get; private set; }
        public static bool IsTopologySecondaryOnly { get; private set; }
        public static double DPIScalingWithoutUsingHDC { get; private set; } = 1.0;

        public static int PhysicalWidth => CurrentMode(out int width, out _) ? width : DefaultValues.DEFAULT_DEVICE_SCREEN_WIDTH;
        public static int PhysicalHeight => CurrentMode(out _, out int height) ? height : DefaultValues.DEFAULT_DEVICE_SCREEN_HEIGHT;
        public static bool IsDocked => CurrentMode(out _, out int height) && DefaultValues.DEFAULT_DOCK_SCREEN_HEIGHT == height;

        public static void GetUpdates()
        {
            // The panel keeps its short side in every mode (docked or not, turned or not).
            Screen embedded = Screen.AllScreens.FirstOrDefault(s =>
                OsDisplayMode.GetCurrentMode(s.DeviceName, out int w, out int h, out _)
                && (DefaultValues.DEFAULT_DEVICE_SCREEN_WIDTH == w || DefaultValues.DEFAULT_DEVICE_SCREEN_WIDTH == h));
            IsLidOpened = embedded != null;
            Screen screen = embedded ?? Screen.PrimaryScreen;
            _deviceName = screen.DeviceName;
            IsPrimary = screen.Primary;
            LOG_INFORMATION(INFORMATION_CODE.GET_MONITOR_COUNT, Screen.AllScreens.Length);

            if (OsDisplayMode.GetCurrentMode(_deviceName, out int width, out _, out DeviceSensorOrientations orientation))
            {
                CurrentOrientation = orientation;
                DPIScalingWithoutUsingHDC = (screen.Bounds.Width > 0) ? (double)width / screen.Bounds.Width : 1.0;
            }
            LOG_INFORMATION(INFORMATION_CODE.GET_EMBEDDED_MONITOR_ORIENTATION, (int)CurrentOrientation);

            DISPLAYCONFIG_TOPOLOGY_ID topology = NativeMethods.GetScreenTopology();
            IsTopologyDuplicate = DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_CLONE == topology;
            IsTopologySecondaryOnly = DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_EXTERNAL == topology;
        }

        public static Screen GetScreen()
        {
            return Screen.AllScreens.FirstOrDefault(s => s.DeviceName == _deviceName) ?? Screen.PrimaryScreen;
        }

        public static void GetDPIScalingUsingHDC(out double dpiX, out double dpiY)
        {
            dpiX = dpiY = 1.0;
            IntPtr hdc = GetDC(IntPtr.Zero);
            if (IntPtr.Zero == hdc)
            {
                LOG_WARNING(WARNING_CODE.DPI_COMPUTE_USING_HDC_FAILED);
                return;
            }
            dpiX = GetDeviceCaps(hdc, LOGPIXELSX) / 96.0;
            dpiY = GetDeviceCaps(hdc, LOGPIXELSY) / 96.0;
            ReleaseDC(IntPtr.Zero, hdc);
            LOG_INFORMATION(INFORMATION_CODE.GET_DPI_USING_HDC, (int)(dpiX * 100));
        }

        /// <summary>
        /// The docked resolution: the part of the panel above the keyboard, unturned.
        /// </summary>
        public static void SetScreenToDockDisplay()
        {
            LOG_INFORMATION(INFORMATION_CODE.CHANGE_SCREEN_TO_DOCK);
            OsDisplayMode.SetMode(_deviceName, DefaultValues.DEFAULT_DOCK_SCREEN_WIDTH, DefaultValues.DEFAULT_DOCK_SCREEN_HEIGHT, DeviceSensorOrientations.Portrait);
        }

        /// <summary>
        /// The full panel again, at the resolution saved while undocked.
        /// </summary>
        public static void SetScreenToUndockDisplay()
        {
            if (!IsDocked)
            {
                return;
            }
            LOG_INFORMATION(INFORMATION_CODE.CHANGE_SCREEN_TO_UNDOCK);
            int width = ModeSwitcherRegistry.Instance.GetKeyValue(RegistryType.ResolutionWidth);
            int height = ModeSwitcherRegistry.Instance.GetKeyValue(RegistryType.ResolutionHeight);
            if (width <= 0 || height <= 0)
            {
                width = DefaultValues.DEFAULT_DEVICE_SCREEN_WIDTH;
                height = DefaultValues.DEFAULT_DEVICE_SCREEN_HEIGHT;
            }
            OsDisplayMode.SetMode(_deviceName, width, height, (width > height) ? DeviceSensorOrientations.Landscape : DeviceSensorOrientations.Portrait);
        }

        private static bool CurrentMode(out int width, out int height)
        {
            return OsDisplayMode.GetCurrentMode(_deviceName, out width, out height, out _);
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hdc);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int index);
    }
}
