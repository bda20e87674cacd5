/*
 * Keeps the user's view-mode choices in ModeSwitcherRegistry behind a singleton that the static
 * constructor builds. Each property reads or writes its registry key on every access, so there is
 * no cached copy to fall out of step. At construction, SetInitialValues fills unset (zero) values
 * with defaults and writes them back. It also resets the stored view mode whenever the menu
 * setting is anything other than AlwaysChange.
 */
using ModeSwitcher.Utilities;
using System.Management;
using System.Windows;

namespace ModeSwitcher.Model
{
    public class DatabaseSettings
    {
        private static DatabaseSettings _instance = null;

        public static DatabaseSettings Instance
        {
            get { return _instance; }
        }

        private DatabaseSettings()
        {
            SetInitialValues();
        }

        static DatabaseSettings()
        {
            _instance = new DatabaseSettings();
        }

        private void SetInitialValues()
        {
            try
            {
                SelectedSplitMode = (ViewModes)ModeSwitcherRegistry.Instance.GetKeyValue(RegistryType.SelectedSplitMode);
                SelectedMenuSettings = (MenuSettings)ModeSwitcherRegistry.Instance.GetKeyValue(RegistryType.SelectedMenuSetting);
                // A stored zero means nothing was saved: for example, a fresh key reads 0, becomes
                // Split, and the setter writes Split back to the registry.
                SelectedSplitMode = ((int)SelectedSplitMode == 0) ? ViewModes.Split : SelectedSplitMode;
                if ((int)SelectedMenuSettings == 0)
                {
                    SelectedMenuSettings = GetDefaultMenuSettingsValue();
                }
                // Unless the user chose AlwaysChange, every startup forces the saved view mode to
                // the value 1.
                if (MenuSettings.AlwaysChange != SelectedMenuSettings)
                {
                    ModeSwitcherRegistry.Instance.SetKeyValue(RegistryType.SelectedViewMode, 1);
                }
            }
            catch
            {
                // Any failure in the steps above is logged with a registry error code, and the
                // remaining defaulting steps are skipped.
                LogCodess.LOG_ERROR(LogCodess.ERROR_CODE.APPLICATION_REGISTRY_SET_FAILED, 0);
            }
        }

        public MenuSettings GetDefaultMenuSettingsValue()
        {
            return (OSRegistry.IsOSWindows11()) ? MenuSettings.NeverAsk : MenuSettings.AlwaysAsk;
        }

        public ViewModes SelectedViewMode
        {
            get
            {
                return (ViewModes)ModeSwitcherRegistry.Instance.GetKeyValue(RegistryType.SelectedViewMode);
            }
            set
            {
                ModeSwitcherRegistry.Instance.SetKeyValue(RegistryType.SelectedViewMode, (int)value);
            }
        }
        public ViewModes SelectedSplitMode
        {
            get
            {
                return (ViewModes)ModeSwitcherRegistry.Instance.GetKeyValue(RegistryType.SelectedSplitMode);
            }
            set
            {
                ModeSwitcherRegistry.Instance.SetKeyValue(RegistryType.SelectedSplitMode, (int)value);
            }
        }
        public MenuSettings SelectedMenuSettings
        {
            get
            {
                return (MenuSettings)ModeSwitcherRegistry.Instance.GetKeyValue(RegistryType.SelectedMenuSetting);
            }
            set
            {
                ModeSwitcherRegistry.Instance.SetKeyValue(RegistryType.SelectedMenuSetting, (int)value);
            }
        }
    }
}
