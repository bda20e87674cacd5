/*
 * The OS settings the app reads and writes in the registry: tablet mode, the auto-rotation switch
 * and the OS build (Windows 11 from build 22000).
 */
using System;
using Microsoft.Win32;
using static ModeSwitcher.Utilities.LogCodess;

namespace ModeSwitcher.Utilities
{
    public static class OSRegistry
    {
        private const string TABLET_MODE_KEY = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\ImmersiveShell";
        private const string AUTO_ROTATION_KEY = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\AutoRotation";
        private const string OS_VERSION_KEY = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion";
        private const int WINDOWS_11_FIRST_BUILD = 22000;

        public static OSTabletModes TabletModeState
        {
            get
            {
                try
                {
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(TABLET_MODE_KEY))
                    {
                        return (1 == Convert.ToInt32(key?.GetValue("TabletMode", 0))) ? OSTabletModes.On : OSTabletModes.Off;
                    }
                }
                catch
                {
                    LOG_WARNING(WARNING_CODE.OSTABLET_REGISTRY_GET_FAILED);
                    return OSTabletModes.Off;
                }
            }
        }

        /// <summary>
        /// 1 when the screen turns with the device, 0 when rotation is locked.
        /// </summary>
        public static int AutoRotationState
        {
            get
            {
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(AUTO_ROTATION_KEY))
                    {
                        return Convert.ToInt32(key?.GetValue("Enable") ?? (int)AutoRotationStates.Enabled);
                    }
                }
                catch
                {
                    LOG_WARNING(WARNING_CODE.OSAUTOROTATE_REGISTRY_GET_FAILED);
                    return (int)AutoRotationStates.Enabled;
                }
            }
        }

        public static void DisableAutoRotation()
        {
            SetAutoRotation((int)AutoRotationStates.Disabled);
        }

        /// <summary>
        /// Puts back the rotation state saved while the keyboard was undocked.
        /// </summary>
        public static void RevertAutoRotation()
        {
            int saved = ModeSwitcherRegistry.Instance.GetKeyValue(RegistryType.RotationLockStateWhenKbdUndocked);
            if (saved >= 0)
            {
                SetAutoRotation(saved);
            }
        }

        public static bool IsOSWindows11()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(OS_VERSION_KEY))
            {
                int.TryParse(key?.GetValue("CurrentBuildNumber") as string, out int build);
                return build >= WINDOWS_11_FIRST_BUILD;
            }
        }

        private static void SetAutoRotation(int state)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(AUTO_ROTATION_KEY))
                {
                    key.SetValue("Enable", state, RegistryValueKind.DWord);
                }
            }
            catch
            {
                LOG_ERROR(ERROR_CODE.OSAUTOROTATE_REGISTRY_SET_FAILED);
            }
        }
    }
}
