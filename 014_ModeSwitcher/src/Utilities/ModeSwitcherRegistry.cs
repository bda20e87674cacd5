/*
 * Keeps the app's per-user settings as integer values under one key in HKEY_CURRENT_USER, through
 * a single instance built when the class is first used. Setup opens the key. It then either writes
 * a full set of defaults, or fills only the missing values and moves values found under other
 * names into their current names. GetKeyValue calls Setup before every read, so defaults and
 * renames are reapplied each time. SetKeyValue recreates the key with defaults if it has vanished.
 * A fixed map turns each RegistryType into a value name; types outside it are ignored on write and
 * read as -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using static ModeSwitcher.Utilities.LogCodess;
using ModeSwitcher.Model;
namespace ModeSwitcher.Utilities
{
    public class ModeSwitcherRegistry
    {
        private const string MODESWITCHER_REG_FOLDER = "SOFTWARE\\Evritra\\ModeSwitcher";

        /// <summary>
        /// Ten types have names here. Any other RegistryType makes SetKeyValue return without
        /// writing and GetKeyValue return -1.
        /// </summary>
        private readonly Dictionary<RegistryType, string> RegistrySubKeys = new Dictionary<RegistryType, string>
        {
            { RegistryType.RotationLockStateWhenKbdUndocked, "RotationLockStateWhenKbdUndocked" },
            { RegistryType.SelectedViewMode, "CurrentViewMode" },
            { RegistryType.SelectedSplitMode, "CurrentSplitMode" },
            { RegistryType.SelectedMenuSetting, "MenuSetting" },
            { RegistryType.ResolutionHeight, "ResolutionHeight" },
            { RegistryType.ResolutionWidth, "ResolutionWidth" },
            { RegistryType.IsDispPrevMode, "DispPrevMode" },
            { RegistryType.HingeAngleMode, "HingeAngleMode" },
            { RegistryType.PrevDockState, "PrevDockState" },
            { RegistryType.ScreenViewModeDockStatus, "ScreenViewModeDockStatus" }
        };

        private static ModeSwitcherRegistry _instance;

        // Worked out here, not through DatabaseSettings: DatabaseSettings reads this registry while it is set up.
        private static int DefaultMenuSetting => (int)(OSRegistry.IsOSWindows11() ? MenuSettings.NeverAsk : MenuSettings.AlwaysAsk);
        private RegistryKey _ModeSwitcherRegKey;

        private ModeSwitcherRegistry()
        {
            Setup();
        }

        /// <summary>
        /// The static constructor builds the instance, so the first touch of the class already
        /// reads and writes the registry.
        /// </summary>
        static ModeSwitcherRegistry()
        {
            _instance = new ModeSwitcherRegistry();
        }

        public static ModeSwitcherRegistry Instance
        {
            get { return _instance; }
        }

        public void Setup()
        {
            // CreateSubKey creates the key if it is absent, and its returned handle is discarded.
            // The writable OpenSubKey below then opens the key that now exists.
            _ = Registry.CurrentUser.CreateSubKey(MODESWITCHER_REG_FOLDER);
            _ModeSwitcherRegKey = Registry.CurrentUser.OpenSubKey(MODESWITCHER_REG_FOLDER, true);

            // The full default set is written only when the writable open returns null. An
            // existing key keeps its values and only gains what is missing.
            if (_ModeSwitcherRegKey == null)
            {
                CreateNewModeSwitcherRegistry();
            }
            else
            {
                // Order matters. AddNewKey first writes defaults for missing names.
                // DeleteExistingKey then overwrites the view, split and menu values with any value
                // found under their other names, so a value kept under another name wins over the
                // fresh default.
                AddNewKey();
                DeleteExistingKey();
            }
        }

        private void CreateNewModeSwitcherRegistry()
        {
            _ModeSwitcherRegKey = Registry.CurrentUser.CreateSubKey(MODESWITCHER_REG_FOLDER);

            if (_ModeSwitcherRegKey != null)
            {
                // Values are boxed ints, so the registry stores them as DWORDs, which is what the
                // (int) cast in GetKeyValue expects.
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.SelectedMenuSetting], DefaultMenuSetting);
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.SelectedViewMode], 1);
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.SelectedSplitMode], 2);
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.RotationLockStateWhenKbdUndocked], OSRegistry.AutoRotationState);
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.IsDispPrevMode], 0);
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.HingeAngleMode], 5);
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.PrevDockState], 0);
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.ScreenViewModeDockStatus], 0);

                DeviceSensorOrientations currentOrientation = DeviceEmbeddedDisplay.CurrentOrientation;
                // Width and height follow the orientation reported now: portrait or flipped
                // portrait gives 1536 wide by 2048 high, and any other orientation gives 2048 by
                // 1536.
                if (DeviceSensorOrientations.Portrait == currentOrientation ||
                    DeviceSensorOrientations.PortraitFlipped == currentOrientation)
                {
                    _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.ResolutionWidth], 1536);
                    _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.ResolutionHeight], 2048);
                }
                else
                {
                    _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.ResolutionWidth], 2048);
                    _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.ResolutionHeight], 1536);
                }
            }
            else
            {
                LOG_ERROR(ERROR_CODE.APPLICATION_REGISTRY_CREATE_FAILED);
            }
        }

        private void AddNewKey()
        {
            // Each name is checked on its own and written only when absent, so values already
            // present are never replaced here.
            if (!_ModeSwitcherRegKey.GetValueNames().Contains(RegistrySubKeys[RegistryType.RotationLockStateWhenKbdUndocked]))
            {
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.RotationLockStateWhenKbdUndocked], OSRegistry.AutoRotationState);
            }

            if (!_ModeSwitcherRegKey.GetValueNames().Contains(RegistrySubKeys[RegistryType.SelectedViewMode]))
            {
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.SelectedViewMode], 1);
            }

            if (!_ModeSwitcherRegKey.GetValueNames().Contains(RegistrySubKeys[RegistryType.SelectedSplitMode]))
            {
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.SelectedSplitMode], 2);
            }

            if (!_ModeSwitcherRegKey.GetValueNames().Contains(RegistrySubKeys[RegistryType.SelectedMenuSetting]))
            {
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.SelectedMenuSetting], DefaultMenuSetting);
            }

            if (!_ModeSwitcherRegKey.GetValueNames().Contains(RegistrySubKeys[RegistryType.IsDispPrevMode]))
            {
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.IsDispPrevMode], 0);
            }

            if (!_ModeSwitcherRegKey.GetValueNames().Contains(RegistrySubKeys[RegistryType.HingeAngleMode]))
            {
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.HingeAngleMode], 5);
            }

            if (!_ModeSwitcherRegKey.GetValueNames().Contains(RegistrySubKeys[RegistryType.PrevDockState]))
            {
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.PrevDockState], 0);
            }

            if (!_ModeSwitcherRegKey.GetValueNames().Contains(RegistrySubKeys[RegistryType.ScreenViewModeDockStatus]))
            {
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.ScreenViewModeDockStatus], 0);
            }

            // Orientation is read once for both sizes, but each size is filled independently. If
            // only height is missing on a landscape device, it becomes 1536 whatever width is
            // stored.
            DeviceSensorOrientations currentOrientation = DeviceEmbeddedDisplay.CurrentOrientation;

            if (!_ModeSwitcherRegKey.GetValueNames().Contains(RegistrySubKeys[RegistryType.ResolutionWidth]))
            {
                if (DeviceSensorOrientations.Portrait == currentOrientation ||
                DeviceSensorOrientations.PortraitFlipped == currentOrientation)
                {
                    _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.ResolutionWidth], 1536);
                }
                else
                {
                    _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.ResolutionWidth], 2048);
                }
            }

            if (!_ModeSwitcherRegKey.GetValueNames().Contains(RegistrySubKeys[RegistryType.ResolutionHeight]))
            {
                if (DeviceSensorOrientations.Portrait == currentOrientation ||
                DeviceSensorOrientations.PortraitFlipped == currentOrientation)
                {
                    _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.ResolutionHeight], 2048);
                }
                else
                {
                    _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.ResolutionHeight], 1536);
                }
            }
        }

        private void DeleteExistingKey()
        {
            // Names with no current counterpart are only deleted. The three below are copied to
            // their current names first, so their settings carry over.
            if (_ModeSwitcherRegKey.GetValueNames().Contains("AutoRotationStateFlag"))
            {
                _ModeSwitcherRegKey.DeleteValue("AutoRotationStateFlag");
            }

            if (_ModeSwitcherRegKey.GetValueNames().Contains("ModeSwitcherState"))
            {
                // GetValue returns the stored object as is, so the copied value keeps whatever
                // registry type it had under the other name.
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.SelectedViewMode], _ModeSwitcherRegKey.GetValue("ModeSwitcherState"));
                _ModeSwitcherRegKey.DeleteValue("ModeSwitcherState");
            }

            if (_ModeSwitcherRegKey.GetValueNames().Contains("CurrentSplitType"))
            {
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.SelectedSplitMode], _ModeSwitcherRegKey.GetValue("CurrentSplitType"));
                _ModeSwitcherRegKey.DeleteValue("CurrentSplitType");
            }

            if (_ModeSwitcherRegKey.GetValueNames().Contains("ModeSwitcherMenuSetting"))
            {
                _ModeSwitcherRegKey.SetValue(RegistrySubKeys[RegistryType.SelectedMenuSetting], _ModeSwitcherRegKey.GetValue("ModeSwitcherMenuSetting"));
                _ModeSwitcherRegKey.DeleteValue("ModeSwitcherMenuSetting");
            }

            if (_ModeSwitcherRegKey.GetValueNames().Contains("AutoRotationStateBeforeKBDDock"))
            {
                _ModeSwitcherRegKey.DeleteValue("AutoRotationStateBeforeKBDDock");
            }

            if (_ModeSwitcherRegKey.GetValueNames().Contains("HingeAngleValue"))
            {
                _ModeSwitcherRegKey.DeleteValue("HingeAngleValue");
            }
        }

        /// <summary>
        /// Set value to the Mode Switcher registry
        /// </summary>
        /// <param name="type">Registry's subkey name</param>
        /// <param name="value">Subkey value</param>
        public void SetKeyValue(RegistryType type, int value)
        {
            // If the key was removed while running, it is recreated with the full default set
            // before this single value is written. This check runs even for a type the map does
            // not know.
            if (!IsModeSwitcherRegistryFolderExist())
            {
                CreateNewModeSwitcherRegistry();
            }

            if (!RegistrySubKeys.ContainsKey(type)) return; // invalid registry subkey

            _ModeSwitcherRegKey.SetValue(RegistrySubKeys[type], value);
        }

        /// <summary>
        /// Will check if the Mode Switcher registry folder is exisitng
        /// </summary>
        /// <returns>True = if Mode Switcher registry folder is existing</returns>
        private bool IsModeSwitcherRegistryFolderExist()
        {
            // Opens a writable handle only to test presence; null means the key does not exist.
            RegistryKey registry = Registry.CurrentUser.OpenSubKey(MODESWITCHER_REG_FOLDER, true);
            return registry != null;
        }

        /// <summary>
        /// Get registry subkey value
        /// </summary>
        /// <param name="type">Registry's subkey name</param>
        /// <returns>Registry's subkey value</returns>
        public int GetKeyValue(RegistryType type)
        {
            // Setup reruns first, so a missing value gets its default before the read and the read
            // normally finds it.
            Setup();

            int result = -1;
            if (RegistrySubKeys.ContainsKey(type))
            {
                try
                {
                    // The unboxing cast throws when the value is absent (null) or is not a DWORD,
                    // for example a string; that lands in the catch and gives -1. So -1 can mean
                    // an unknown type, a failed read or a stored -1.
                    result = (int)_ModeSwitcherRegKey.GetValue(RegistrySubKeys[type]);
                }
                catch
                {
                    LOG_WARNING(WARNING_CODE.APPLICATION_REGISTRY_GET_FAILED);
                    result = -1;
                }
            }
            else
            {
                return -1; // wrong key
            }

            return result;
        }

        /// <summary>
        /// Save current UG Height/Width into Registry
        /// </summary>
        public void SaveDeviceScreenResolution()
        {
            // Height is written before width. Each SetKeyValue call may first recreate the key
            // with all defaults if the key is gone.
            if (!DeviceEmbeddedDisplay.IsDocked) // only save when UG is undocked
            {
                SetKeyValue(RegistryType.ResolutionHeight, (int)DeviceEmbeddedDisplay.PhysicalHeight);
                SetKeyValue(RegistryType.ResolutionWidth, (int)DeviceEmbeddedDisplay.PhysicalWidth);
            }
        }
    }
}
