using System.Runtime.InteropServices;

namespace Evritra.Modern.Plugins.Core.PointingDevicesPlugin
{
    /// <summary>
    /// Result of a call into the touchpad driver API.
    /// </summary>
    public enum SynapticsErrorCode
    {
        SCSE_OK = 0,
        SCSE_DEVICE_NOT_FOUND = 1
    }

    /// <summary>
    /// On/off state of a pointing device or one of its features.
    /// </summary>
    public enum SPITouchPadStatusCode
    {
        TOUCHPAD_DISABLE = 0,
        TOUCHPAD_ENABLE = 1
    }

    /// <summary>
    /// Action asked of a pointing device.
    /// </summary>
    public enum SPITouchPadAction
    {
        TOUCHPAD_ON = 1
    }

    /// <summary>
    /// The touchpad vendor's driver API.
    /// </summary>
    internal static class SynapticsAPI
    {
        private const string DriverDll = "SynCpl.dll";

        [DllImport(DriverDll)]
        public static extern bool IsSynapticsPointingDevice();

        [DllImport(DriverDll)]
        public static extern bool IsElanPointingDevice();

        /// <summary>
        /// Runs one driver command on a feature or property id; gets return the value in <paramref name="value"/>.
        /// </summary>
        [DllImport(DriverDll)]
        public static extern SynapticsErrorCode SynCplSettings(uint command, ref int id, ref int value, bool persist);
    }
}
