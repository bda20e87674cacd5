/*
 * Defines numeric diagnostic codes grouped by severity and packs each one into a 64-bit value for
 * the Logger. Each LOG_* method accepts only its own enum plus an optional int, and adds the
 * matching severity constant through ConstructLogCode. The high byte of an enum value tracks its
 * group: 0xFC for critical, 0xF8 for error, 0xF4 for warning and 0xF0 for information.
 */
using System;

namespace ModeSwitcher.Utilities
{
    internal static class LogCodess
    {
        /// <summary>
        /// Passed only to LOG_CRITICAL; the values run consecutively from 0xFC00 to 0xFC05.
        /// </summary>
        public enum CRITICAL_CODE : uint
        {
            EXECUTING_ASSEMBLY = 0xFC00,
            EXECUTING_ASSEMBLY_NULL = 0xFC01,
            EXECUTING_ASSEMBLY_EXCEPTION = 0xFC02,

            APPDOMAIN_UNHANDLED_EXCEPTION = 0xFC03,
            DISPATCHER_UNHANDLED_EXCEPTION = 0xFC04,
            APPLICATION_THREAD_UNHANDLED_EXCEPTION = 0xFC05,
        }

        /// <summary>
        /// The error values skip 0xF80B, 0xF812, 0xF815 and 0xF81E, so those numbers never appear
        /// in an error code.
        /// </summary>
        public enum ERROR_CODE : uint
        {
            APPLICATION_REGISTRY_SET_FAILED = 0xF801,
            OSTABLET_REGISTRY_GET_FAILED = 0xF802,
            OSTABLET_REGISTRY_SET_FAILED = 0xF803,
            OSAUTOROTATE_REGISTRY_GET_FAILED = 0xF804,
            OSAUTOROTATE_REGISTRY_SET_FAILED = 0xF805,

            THUMBNAIL_UI_DISPATCH_FAILED = 0xF806,
            ONFOLMENU_UI_DISPATCH_FAILED = 0xF807,
            MENUSETTING_UI_DISPATCH_FAILED = 0xF808,
            EULA_UI_DISPATCH_FAILED = 0xF809,


            THUMBNAIL_UI_CLOSING_FAILED = 0xF80A,
            MENUSETTING_UI_CLOSING_FAILED = 0xF80C,
            EULA_UI_CLOSING_FAILED = 0xF80D,

            SYSTEM_TRAY_ICON_DISPATCH_FAILED = 0xF80E,
            SYSTEM_TRAY_ICON_SET_FAILED = 0xF80F,

            OS_START_MENU_CLOSE_FAILED = 0xF810,

            UNDOCK_ACCESS_VIOLATION_EXCEPTION = 0xF811,

            EXT_APP_GET_PROCESS_NAME_FAILED = 0xF813,
            EXT_APP_GET_UI_ELEMENT_NAME_FAILED = 0xF814,

            GET_EMBEDDED_SCREEN_ERROR = 0xF816,

            OS_SHUTDOWN_PREPROCESS_FAILED = 0xF817,

            ORIENTATION_THREAD_START_FAILED = 0xF818,
            MODE_THREAD_START_FAILED = 0xF819,
            DOCK_THREAD_START_FAILED = 0xF81A,
            DOCK_UPDATE_THREAD_START_FAILED = 0xF81B,

            SET_LARKSCREEN_DOCKRES_CHECK_SPIN_WAIT_TIMEOUT_REACHED = 0xF81C,
            SET_LARKSCREEN_UNDOCKRES_CHECK_SPIN_WAIT_TIMEOUT_REACHED = 0xF81D,
            DOCKSCREEN_DOCKRES_CHECK_SPIN_WAIT_TIMEOUT_REACHED = 0xF81F,
            UNDOCKSCREEN_UNDOCKRES_CHECK_SPIN_WAIT_TIMEOUT_REACHED = 0xF820,
            OS_SHUTDOWN_UNDOCKRES_CHECK_SPIN_WAIT_TIMEOUT_REACHED = 0xF821,
            FOCUSCHANGE_READYUSERINTERACTION_CHECK_SPIN_WAIT_TIMEOUT_REACHED = 0xF822,
            WINDOWOPEN_TITLELENGHT_CHECK_SPIN_WAIT_TIMEOUT_REACHED = 0xF823,
            OSTABLET_REGISTRY_VALCHANGE_CHECK_SPIN_WAIT_TIMEOUT_REACHED = 0xF824,
            APPLICATION_REGISTRY_CREATE_FAILED = 0xF825,
        }

        public enum WARNING_CODE : uint
        {
            SET_LARKSCREEN_DOCKRES_CHECK_SPIN_WAIT_TIMEOUT_REACHED = 0xF400,
            SET_LARKSCREEN_UNDOCKRES_CHECK_SPIN_WAIT_TIMEOUT_REACHED = 0xF401,

            DIVISION_BY_ZERO = 0xF408,
            EXT_APP_GET_PARENT_ELEMENT_FAILED = 0xF409,

            APPLICATION_NEEDS_REPOSITION = 0xF40A,
            APPLICATION_ISMINIMIZED_NEED_TO_RESTORE = 0xF40B,
            /// <summary>
            /// Shares 0xF40B with APPLICATION_ISMINIMIZED_NEED_TO_RESTORE, so the packed code is
            /// identical for both, and ToString on either value may return either name.
            /// </summary>
            APPLICATION_ISMAXIMIZED_NEED_TO_RESTORE = 0xF40B,

            ONFOLDMENU_UI_CLOSING_FAILED = 0xF40C,

            OSTABLET_REGISTRY_GET_FAILED = 0xF40D,
            OSAUTOROTATE_REGISTRY_GET_FAILED = 0xF40E,
            APPLICATION_REGISTRY_GET_FAILED = 0xF40F,

            SEND_OS_KEY_DOWN_FAILED = 0xF410,
            SEND_OS_KEY_UP_FAILED = 0xF411,

            INVERTING_DISPLAY_MODE_VIEW_FAILED = 0xF412,
            THUMBNAIL_SET_DISPLAY_MODE_VIEW_FAILED = 0xF413,
            CALCULATE_DISPLAY_MODE_VIEW_FAILED = 0xF414,

            DPI_COMPUTE_USING_HDC_FAILED = 0xF415,

            DOCKED_SCREEN_SCREEN_GET_FAILED = 0xF416,
            GET_EMBEDDED_DEVICENAME_FAILED = 0xF417,

            GET_SCREEN_INFO_LINQ_FAILED = 0xF418,
            GET_SCREEN_INFO_FAILED = 0xF41A,

            FIRE_KEY_UP_FAILED = 0xF41B,
        }

        public enum INFORMATION_CODE : uint
        {
            /// <summary>
            /// Unlike the other groups, these values run consecutively from 0xF000 to 0xF02C.
            /// </summary>
            APPLICATION_START = 0xF000,
            APPLICATION_EXISTS = 0xF001,
            APPLICATION_END = 0xF002,

            APPLICATION_NORMAL_LAUNCHED = 0xF003,
            APPLICATION_DOWNLOAD_LAUNCHED = 0xF004,
            APPLICATION_SELFUPDATE_LAUNCHED = 0xF005,

            CALCULATED_DISPLAY_MOVE_VIEW = 0xF006,
            PREVIOUS_DISPLAY_MOVE_VIEW = 0xF007,

            DEVICE_ORIENTATION_VALUE = 0xF008,
            OS_TABLET_MODE_VALUE = 0xF009,
            DOCK_STATUS_VALUE = 0xF00A,
            IS_ACTIVE_EXTAPP_IN_SEC_SCREEN = 0xF00B,
            IS_SHOW_THUMBNAIL = 0xF00C,
            SELECTED_DISPLAY_MODE = 0xF00D,
            SELECTED_SPLIT_TYPE = 0xF00E,
            IS_FROM_DOCK_STATUS_CHANGE = 0xF00F,

            UPDATED_KEY_DEVICE_ORIENTATION_VALUE = 0xF010,
            UPDATED_KEY_OS_TABLET_MODE_VALUE = 0xF011,
            UPDATED_KEY_DOCK_STATUS_VALUE = 0xF012,
            UPDATED_KEY_IS_ACTIVE_EXTAPP_IN_SEC_SCREEN = 0xF013,
            UPDATED_KEY_IS_SHOW_THUMBNAIL = 0xF014,
            UPDATED_KEY_SELECTED_DISPLAY_MODE = 0xF015,
            UPDATED_KEY_SELECTED_SPLIT_TYPE = 0xF016,
            UPDATED_KEY_IS_FROM_DOCK_STATUS_CHANGE = 0xF017,

            THUMBNAIL_SET_DISPLAY_MOVE_VIEW = 0xF018,
            INVERTED_DISPLAY_MOVE_VIEW = 0xF019,

            NO_EXTERNAL_MONITOR_ATTACHED = 0xF01A,
            WITH_EXTERNAL_MONITOR_ATTACHED = 0xF01B,

            GET_SCREEN_INFO = 0xF01C,
            CHECK_IS_PRIMARY_SCREEN = 0xF01D,
            CHECK_IS_SCREEN_TOPOLOGY_SECONDARY = 0xF01E,
            CHECK_IS_SCREEN_TOPOLOGY_DUPLICATE = 0xF01F,
            CHANGE_SCREEN_TO_DOCK = 0xF020,
            CHANGE_SCREEN_TO_UNDOCK = 0xF021,
            CHANGE_SCREEN_TO_ORIENTATION_TO_PORTRAIT = 0xF022,
            HANDLE_SESSION_SWITCH_EVENT = 0xF023,

            GET_MONITOR_COUNT = 0xF024,
            GET_EMBEDDE_DISPLAY_PHEIGHT = 0xF025,
            GET_EMBEDDE_DISPLAY_PWIDTH = 0xF026,
            CHECK_IS_DOCK_RESOLUTION = 0xF027,

            GET_DPI_USING_HDC = 0xF028,
            HANDLE_DISPLAY_SETTING_CHANGED_EVENT = 0xF029,
            HANDLE_DISPLAY_ON_EVENT = 0xF02A,

            GET_EMBEDDED_MONITOR_STATE = 0xF02B,
            GET_EMBEDDED_MONITOR_ORIENTATION = 0xF02C,

        }

        /// <summary>
        /// Fixed tag placed in the top 16 bits of every packed code.
        /// </summary>
        private const uint MODULE_CODE = 0xFFFE;
        /// <summary>
        /// Severity values placed in bits 32-47; each LOG_* method passes exactly one of these
        /// four.
        /// </summary>
        private const uint LOGSEVERITY_CODE_CRITICAL = 0xFE;
        private const uint LOGSEVERITY_CODE_ERROR = 0xFD;
        private const uint LOGSEVERITY_CODE_WARNING = 0xFC;
        private const uint LOGSEVERITY_CODE_INFORMATION = 0xFB;
        /// <summary>
        /// Layout: module in bits 48-63, severity in 32-47, code in 16-31 and val in 0-15. Example:
        /// LOG_WARNING(DIVISION_BY_ZERO) gives 0xFFFE00FCF4080000. Only the low 16 bits of val
        /// are kept, so a val above 0xFFFF or below zero stays within bits 0-15.
        /// </summary>
        static ulong ConstructLogCode(int logseveritycode, int code, int val) { return (Convert.ToUInt64(LogCodess.MODULE_CODE) << 48) | (Convert.ToUInt64(logseveritycode) << 32) | (Convert.ToUInt64(code) << 16) | unchecked((ulong)(ushort)val); }

        public static void LOG_CRITICAL(CRITICAL_CODE code, int val = 0)
        {
            // The severity constant and the enum value are cast to int only to match the
            // signature. All of them are below 0x10000, so the casts keep their values.
            ulong totalcode = ConstructLogCode((int)LOGSEVERITY_CODE_CRITICAL, (int)code, val);
            // The packed number is the only payload passed to Logger.Log; the severity is passed
            // again separately as the Logger's own enum.
            Evritra.ModeSwitcher.Utilities.Services.Logging.Logger.Log(Evritra.ModeSwitcher.Utilities.Services.Logging.Logger.LogSeverity.Critical, totalcode);
        }
        public static void LOG_ERROR(ERROR_CODE code, int val = 0)
        {
            ulong totalcode = ConstructLogCode((int)LOGSEVERITY_CODE_ERROR, (int)code, val);
            Evritra.ModeSwitcher.Utilities.Services.Logging.Logger.Log(Evritra.ModeSwitcher.Utilities.Services.Logging.Logger.LogSeverity.Error, totalcode);
        }
        public static void LOG_WARNING(WARNING_CODE code, int val = 0)
        {
            // Used by SetPosition and WindowFrameMargins for conditions that are recorded while
            // processing continues.
            ulong totalcode = ConstructLogCode((int)LOGSEVERITY_CODE_WARNING, (int)code, val);
            Evritra.ModeSwitcher.Utilities.Services.Logging.Logger.Log(Evritra.ModeSwitcher.Utilities.Services.Logging.Logger.LogSeverity.Warning, totalcode);
        }
        public static void LOG_INFORMATION(INFORMATION_CODE code, int val = 0)
        {
            ulong totalcode = ConstructLogCode((int)LOGSEVERITY_CODE_INFORMATION, (int)code, val);
            Evritra.ModeSwitcher.Utilities.Services.Logging.Logger.Log(Evritra.ModeSwitcher.Utilities.Services.Logging.Logger.LogSeverity.Information, totalcode);
        }

    }
}
