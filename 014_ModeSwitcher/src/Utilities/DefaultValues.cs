/*
 * Defines the shared vocabulary for device state and window layout: enums for posture, sensor
 * orientation, docking, taskbar and window positions, stored settings and view modes, Win32
 * display and show-window values, plus fixed defaults. The message structs nest under
 * SCREENMODEMESSAGE. It carries a chosen ScreenModeViews value and one sub-message per layout
 * kind, so a single value can describe a single, split, undocked, docked or OS tablet layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ModeSwitcher.Utilities
{
    /// <summary>
    /// Members take implicit values 0 to 9 in declaration order, so inserting one renumbers every
    /// member after it.
    /// </summary>
    public enum RegistryType
    {
        RotationLockStateWhenKbdUndocked,
        SelectedViewMode,
        SelectedSplitMode,
        SelectedMenuSetting,
        ResolutionHeight,
        ResolutionWidth,
        IsDispPrevMode,
        HingeAngleMode,
        PrevDockState,
        ScreenViewModeDockStatus
    }

    public enum DeviceFoldingModes
    {
        Fold,
        Flat,
        LidClosed
    }

    public enum DeviceSensorOrientations
    {
        Portrait,
        LandscapeFlipped,
        PortraitFlipped,
        Landscape,
        FaceDown
    }

    /// <summary>
    /// Numbering starts at 1, giving Laptop 1 through LidClosed 9. A default DeviceModes value is
    /// 0, which names no member.
    /// </summary>
    public enum DeviceModes
    {
        Laptop = 1,
        Tablet,
        Tent,
        Book,
        Undefined,
        PTablet,
        RTablet,
        XTablet,
        LidClosed
    }

    public enum DeviceTaskBarLocations
    {
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
        HIDDEN
    }
    public enum OSTabletModes
    {
        Off,
        On
    }
    /// <summary>
    /// Both enums use explicit 0 and 1 values, so each maps one-to-one onto an integer flag.
    /// </summary>
    public enum DockInterruptStates
    {
        Changed = 1,
        Unchanged = 0
    }
    public enum DockingStates
    {
        Docked = 1,
        Undocked = 0
    }

    public enum ModeSwitcherWindows
    {
        SettingMenu,
        OnFoldMenu
    }

    public enum ModelScreenModeEvents
    {
        Suspend,
        Resume,
        Closing
    }

    public enum SensorEvents
    {
        HingeAngleChanged,
        DockingChanged,
        OrientationChanged
    }

    /// <summary>
    /// Values match the Win32 ChangeDisplaySettings CDS_ flags. Each is a single bit, so they
    /// combine with bitwise OR; for example, CDS_UPDATEREGISTRY | CDS_NORESET gives 0x10000001.
    /// </summary>
    public enum DisplaySettingsFlags
    {
        CDS_NONE = 0,
        CDS_UPDATEREGISTRY = 0x00000001,
        CDS_TEST = 0x00000002,
        CDS_FULLSCREEN = 0x00000004,
        CDS_GLOBAL = 0x00000008,
        CDS_SET_PRIMARY = 0x00000010,
        CDS_VIDEOPARAMETERS = 0x00000020,

        CDS_ENABLE_UNSAFE_MODES = 0x00000100,
        CDS_DISABLE_UNSAFE_MODES = 0x00000200,

        CDS_RESET = 0x40000000,
        CDS_RESET_EX = 0x20000000,
        CDS_NORESET = 0x10000000
    }

    public enum DeviceRectangleLocations
    {
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
        FULL,
        FREE,
        HIDDEN
    }

    public enum DspPrevMode
    {
        No,
        Yes
    }

    /// <summary>
    /// Values are set explicitly rather than by order: Thumbnail 0, Arrange 1, Count 2 and Restore
    /// -1.
    /// </summary>
    public enum EnumActionVal
    {
        Thumbnail = 0,
        Arrange = 1,
        Restore = -1,
        Count = 2,
    }


    /// <summary>
    /// Implicit values run from Docked 0 to TabletMode 17, with the Flipped split and thumbnail
    /// variants following their plain forms. Reordering members changes every later number.
    /// </summary>
    public enum ScreenModeViews
    {
        Docked,
        Undocked,
        Single,
        SplitRL,
        SplitLR,
        SplitTB,
        SplitBT,
        SplitFlippedRL,
        SplitFlippedLR,
        SplitFlippedTB,
        SplitFlippedBT,
        ThumbnailLR,
        ThumbnailTB,
        ThumbnailFlippedLR,
        ThumbnailFlippedTB,
        ThumbnailFlippedRL,
        ThumbnailFlippedBT,
        TabletMode
    }

    public enum MenuSettings
    {
        AlwaysAsk = 1,
        AlwaysChange = 2,
        NeverAsk = 3
    }

    /// <summary>
    /// Starts at 1: Single 1, Split 2, SplitFlipped 3. A value of 0 names no member.
    /// </summary>
    public enum ViewModes
    {
        Single = 1,
        Split,
        SplitFlipped
    }

    public static class DefaultValues
    {
        public const int DEFAULT_DOCK_SCREEN_HEIGHT = 1006;
        public const int DEFAULT_DOCK_SCREEN_WIDTH = 1536;
        public const int DEFAULT_DEVICE_SCREEN_HEIGHT = 2048;
        public const int DEFAULT_DEVICE_SCREEN_WIDTH = 1536;
        public const double DEFAULT_CLIENTAREA_OFFSET = 0.35;
        /// <summary>
        /// These integers are separate from DeviceSensorOrientations. There, 1 is LandscapeFlipped
        /// and 3 is Landscape, the reverse of these constants.
        /// </summary>
        public const int PORTRAIT = 0;
        public const int LANDSCAPE = 1;
        public const int FLIPPED_PORTRAIT = 2;
        public const int FLIPPED_LANDSCAPE = 3;
        public const int LID_CLOSE_STATE = 0;
    }
    public enum AutoRotationStates
    {
        Enabled = 0x1,
        Disabled = 0x0
    }

    public enum RotationDirections
    {
        Clockwise,
        CounterClockwise
    }

    /// <summary>
    /// Restored, Minimized and Maximized take 1 to 3. SW_MINIMIZE 6 and SW_SHOWMINNOACTIVE 7 equal
    /// the Win32 ShowWindow commands of the same names.
    /// </summary>
    public enum ExternalAppWinStates
    {
        Restored = 1,
        Minimized,
        Maximized,
        SW_SHOWMINIMIZED = 2,
        SW_MINIMIZE = 6,
        SW_SHOWMINNOACTIVE = 7
    }

    /// <summary>
    /// Because this is a struct, assigning it copies every field. The List fields inside its
    /// sub-messages are references, though, so the copies share the same lists.
    /// </summary>
    public struct SCREENMODEMESSAGE
    {
        public ScreenModeViews ScreenModeViewToDisplay;   //Type of layout to apply depending on the current mode

        public SINGLESCREENMESSAGE SingleScreenMessage;
        public SPLITSCREENMESSAGE SplitScreenMessage;
        public UNDOCKSCREENMESSAGE UndockScreenMessage;
        public DOCKSCREENMESSAGE DockScreenMessage;
        public OSTABLETSCREENMESSAGE OSTabletScreenMessage;


    }

    /// <summary>
    /// In a default instance the Rectangles are empty, the list is null, DeviceOrientation is
    /// Portrait and SelectedViewMode is 0. ExtAppCount is set on its own and is not computed from
    /// any list here.
    /// </summary>
    public struct SPLITSCREENMESSAGE
    {
        public DeviceSensorOrientations DeviceOrientation;     //Orientation at the time OSModelAction occurs
        public ViewModes SelectedViewMode;                     //View mode defined in the Settings Menu
        public ScreenModeViews ScreenModeViewToDisplay;        //View mode to display depending on the selected view mode (ViewModes) 
        public Rectangle ActiveAppScreenArea;                  //Indicates Location Area for the Active Application Window
        public Rectangle ThumbnailScreenArea;                  //Indicates Location Area for the Thumbnail Window
        public Rectangle ThumbnailSelectedAppArea;             //Indicates Location Area for the Thumbnail Window with app selected
        public List<ExternalApplication> NonActiveExtAppList;  //List of non-active apps to show
        public Rectangle ExistingSameAppArea;                  //Indicates Location Area of the Active application if its the same as a newly opened app
        public Rectangle NewlyOpenAppArea;                     //Indicates Location Area of the App that is newly opened
        public ExternalApplication SelectedThumnailApp;        //Application selected in the thumbnail window
        public ExternalApplication NewlyOpenApp;               //Details of the newly opened app
        public ExternalApplication RestoreApp;                 //Details of the application to restore
        public ExternalApplication ActiveApp;                  //Details of the active application
        public int ExtAppCount;                                //Number of Active Applications

    }

    public struct SINGLESCREENMESSAGE
    {
        public ScreenModeViews ScreenModeViewToDisplay;        //View mode to display (Same as ScreenModeView when in Single Mode)
        public List<ExternalApplication> ExtAppList;           //List of non active application to display in the Switcher Toolbar
        public ExternalApplication ActiveApp;                  //Identifies the Active Application to Rotate Only the Active Application and not others

    }

    public struct UNDOCKSCREENMESSAGE
    {
        public List<ExternalApplication> ExtAppList;           //List of Active Apps to display in the Thumbnail Screen
    }

    public struct DOCKSCREENMESSAGE
    {
        public ExternalApplication ActiveExtApp;               //Active Application
        public List<ExternalApplication> ExtAppList;           //List of apps to be restored on the Dock Screen
   

    }

    public struct OSTABLETSCREENMESSAGE
    {
        /// <summary>
        /// Is false in a default instance.
        /// </summary>
        public bool IsDocked;              //Indicated if its in docked mode
    }


}
