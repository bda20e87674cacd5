using System;
using System.Runtime.InteropServices;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    /// <summary>
    /// Windows power, device and session notification entry points (powrprof, user32, wtsapi32, kernel32) and their constants.
    /// </summary>
    static class Win32
    {
        public static Guid GUID_ACDC_POWER_SOURCE = new Guid("5d3e9a59-e9d5-4b00-a6bd-ff34ff516548");
        public static Guid GUID_ACTIVE_POWERSCHEME = new Guid("31f9f286-5084-42fe-b720-2b0264993763");
        public static Guid GUID_MONITOR_POWER_ON = new Guid("02731015-4510-4526-99e6-e5a17ebd1aea");
        public static Guid GUID_DEVCLASS_MOUSE = new Guid("4d36e96f-e325-11ce-bfc1-08002be10318");

        public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        public const int DEVTYP_DEVICEINTERFACE = 5;
        public const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;

        public static class PowerConstants
        {
            public const uint DEVICE_NOTIFY_CALLBACK = 2;
            public const int PBT_APMSUSPEND = 4;
            public const int PBT_APMRESUMESUSPEND = 7;
            public const int PBT_APMRESUMEAUTOMATIC = 18;
        }

        public static class WindowMessage
        {
            public const int WM_POWERBROADCAST = 0x0218;
            public const int WM_DEVICECHANGE = 0x0219;
            public const int WM_WTSSESSION_CHANGE = 0x02B1;
            public const int PBT_POWERSETTINGCHANGE = 0x8013;
        }

        public static class POWER_CONDITION
        {
            public const uint PoAc = 0;
            public const uint PoDc = 1;
        }

        public static class DBCS
        {
            public const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        }

        public enum ACLineStatus : byte
        {
            Offline = 0,
            Online = 1,
            Unknown = 255
        }

        public delegate int DeviceNotifyCallbackRoutine(IntPtr context, int type, IntPtr setting);

        [StructLayout(LayoutKind.Sequential)]
        public struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
        {
            public DeviceNotifyCallbackRoutine Callback;
            public IntPtr Context;
        }

        public struct POWERBROADCAST_SETTING
        {
            public Guid PowerSetting;
            public byte[] Data;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DEV_BROADCAST_HDR
        {
            public int dbch_Size;
            public int dbch_DeviceType;
            public int dbch_Reserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEM_POWER_STATUS
        {
            public ACLineStatus _ACLineStatus;
            public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte SystemStatusFlag;
            public int BatteryLifeTime;
            public int BatteryFullLifeTime;
        }

        [DllImport("powrprof.dll")]
        public static extern uint PowerRegisterSuspendResumeNotification(uint flags, ref DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS recipient, ref IntPtr registrationHandle);

        [DllImport("powrprof.dll")]
        public static extern uint PowerUnregisterSuspendResumeNotification(IntPtr registrationHandle);

        [DllImport("powrprof.dll")]
        public static extern uint PowerGetActiveScheme(IntPtr userRootPowerKey, out IntPtr activePolicyGuid);

        [DllImport("powrprof.dll")]
        public static extern uint PowerSetActiveScheme(IntPtr userRootPowerKey, ref Guid schemeGuid);

        [DllImport("powrprof.dll")]
        private static extern byte GetPwrCapabilities(byte[] capabilities);

        [DllImport("user32.dll")]
        public static extern IntPtr RegisterPowerSettingNotification(IntPtr recipient, ref Guid powerSettingGuid, int flags);

        [DllImport("user32.dll")]
        public static extern bool UnregisterPowerSettingNotification(IntPtr handle);

        [DllImport("user32.dll")]
        public static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

        [DllImport("user32.dll")]
        public static extern bool UnregisterDeviceNotification(IntPtr handle);

        [DllImport("wtsapi32.dll")]
        public static extern bool WTSRegisterSessionNotification(IntPtr hWnd, int flags);

        [DllImport("wtsapi32.dll")]
        public static extern bool WTSUnRegisterSessionNotification(IntPtr hWnd);

        [DllImport("kernel32.dll", EntryPoint = "GetSystemPowerStatus")]
        private static extern bool GetSystemPowerStatus(out SYSTEM_POWER_STATUS status);

        public static SYSTEM_POWER_STATUS GetSystemPowerStatus()
        {
            SYSTEM_POWER_STATUS status;
            if (!GetSystemPowerStatus(out status))
            {
                throw new InvalidOperationException("GetSystemPowerStatus failed");
            }
            return status;
        }

        /// <summary>
        /// Modern standby (AOAC): SYSTEM_POWER_CAPABILITIES.AoAc, the byte at offset 18.
        /// </summary>
        public static bool IsAOAC()
        {
            byte[] capabilities = new byte[76];
            return GetPwrCapabilities(capabilities) != 0 && capabilities[18] != 0;
        }

        public static POWERBROADCAST_SETTING ConvertUnmanagedPtrtoPwrBroadcastSetting(IntPtr setting)
        {
            POWERBROADCAST_SETTING result = new POWERBROADCAST_SETTING();
            result.PowerSetting = (Guid)Marshal.PtrToStructure(setting, typeof(Guid));
            int length = Marshal.ReadInt32(setting, 16);
            result.Data = new byte[length];
            Marshal.Copy(setting + 20, result.Data, 0, length);
            return result;
        }
    }
}
