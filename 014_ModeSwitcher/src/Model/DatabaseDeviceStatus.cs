/*
 * Holds one shared record of device and session state. The static constructor creates it before
 * Instance is first used, and SetInitialValues seeds it with the OS tablet mode, the display
 * scaling, cleared flags, IsFromReboot set and the current screen topology. Most values live only
 * in memory as auto-properties. IsDispPrevMode, HingeAngleMode and ScreenViewModeDockStatus
 * instead read and write ModeSwitcherRegistry on every access, casting the stored int to and from
 * the enum, so they stay in step with anything else using those registry keys.
 */
using ModeSwitcher.Utilities;
using ModeSwitcher.View;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ModeSwitcher.Model
{
    public class DatabaseDeviceStatus
    {
        private static DatabaseDeviceStatus _instance = null;

        public static DatabaseDeviceStatus Instance
        {
            get { return _instance; }
        }

        private DatabaseDeviceStatus()
        {
            SetInitialValues();
        }

        static DatabaseDeviceStatus()
        {
            _instance = new DatabaseDeviceStatus();
        }

        private void SetInitialValues()
        {
            OSTabletModeState = OSRegistry.TabletModeState;
            ScalingFactor = DeviceEmbeddedDisplay.DPIScalingWithoutUsingHDC;
            // This assignment goes through the registry-backed setter, so each startup writes
            // Undefined to the stored hinge angle mode instead of keeping the last saved value.
            HingeAngleMode = DeviceModes.Undefined;
            IsDockStateChanged = false;
            IsActiveExtAppInSecondaryScreen = false;
            IsSessionLocked = false;
            EnteredInSleep = false;
            WasExternalDisplayMain = false;
            IsFromReboot = true;
            SavedTopology = Win32.NativeMethods.GetScreenTopology();
        }

        public DspPrevMode IsDispPrevMode
        {
            get
            {
                return (DspPrevMode)ModeSwitcherRegistry.Instance.GetKeyValue(RegistryType.IsDispPrevMode);
            }
            set
            {
                ModeSwitcherRegistry.Instance.SetKeyValue(RegistryType.IsDispPrevMode, (int)value);
            }
        }
        public double ScalingFactor { get; set; }
        public OSTabletModes OSTabletModeState { get; set; }
        /// <summary>
        /// SetInitialValues never sets this, so it holds the enum's zero value until other code
        /// assigns it.
        /// </summary>
        public DockingStates DockStatus { get; set; }
        public bool IsDockStateChanged { set; get; }
        public bool WasExternalDisplayMain { set; get; }
        public bool IsActiveExtAppInSecondaryScreen { get; private set; }
        /// <summary>
        /// Sets the flag true only when the embedded display reports PortraitFlipped or
        /// LandscapeFlipped, and false for every other orientation, so a call can clear the flag as
        /// well as set it.
        /// </summary>
        public void SetActiveExtAppInSecondaryScreen()
        {
            DeviceSensorOrientations orientation = DeviceEmbeddedDisplay.CurrentOrientation;
            this.IsActiveExtAppInSecondaryScreen = (DeviceSensorOrientations.PortraitFlipped == orientation || DeviceSensorOrientations.LandscapeFlipped == orientation);
        }
        public void ResetActiveExtAppInSecondaryScreen()
        {
            IsActiveExtAppInSecondaryScreen = false;
        }
        public bool IsSessionLocked { set; get; }
        public bool EnteredInSleep { set; get; }
        public bool WokeFromSleep { set; get; }
        public bool IsFromReboot { set; get; }
        public Win32.DISPLAYCONFIG_TOPOLOGY_ID SavedTopology { set; get; }
        public DeviceModes HingeAngleMode
        {
            get
            {
                return (DeviceModes)ModeSwitcherRegistry.Instance.GetKeyValue(RegistryType.HingeAngleMode);
            }
            set
            {
                ModeSwitcherRegistry.Instance.SetKeyValue(RegistryType.HingeAngleMode, (int)value);
            }
        }
        public DockingStates ScreenViewModeDockStatus
        {
            get
            {
                return (DockingStates)ModeSwitcherRegistry.Instance.GetKeyValue(RegistryType.ScreenViewModeDockStatus);
            }
            set
            {
                ModeSwitcherRegistry.Instance.SetKeyValue(RegistryType.ScreenViewModeDockStatus, (int)value);
            }
        }

        /// <summary>
        /// Other code keeps a window reference here so it can be found later; ModelThumbnail sets
        /// it back to null when its window closes.
        /// </summary>
        public Window ThumbnaiWindowInstance { get; set; }

    }
}
