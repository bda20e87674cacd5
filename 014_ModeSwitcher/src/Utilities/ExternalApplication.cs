/*
 * Wraps one top-level window of another process, held by its handle, and moves it between saved
 * and new positions. The constructor captures the window's area and state immediately, and
 * RestoreSavedState later replays them. SetAppNewArea followed by DisplayNewArea or
 * DisplayThumbnailSelectedApp moves the window into a new rectangle. Both paths go through
 * SetPosition; the new-area path first widens the area by frame margins read from DWM, then
 * corrects windows that came out larger than asked. Static helpers such as IsManageable,
 * GetProcessName and IsWindowCloaked screen raw handles, and failures are reported as LogCodess
 * codes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Diagnostics;
using System.Windows.Automation;
using ModeSwitcher.Utilities;
using static ModeSwitcher.Utilities.Win32;
using ModeSwitcher.View;
using System.Runtime.InteropServices;

namespace ModeSwitcher.Utilities
{
    public class ExternalApplication
    {
        /// <summary>
        /// Snapshot written by SaveCurrentWindowState and read by GetSavedWindowState,
        /// IsSavedAsMinimizeState and IsSavedAsMaximizeState.
        /// </summary>
        ExternalAppWinStates _savedWindowState;
        /// <summary>
        /// Holds Rectangle.Empty when the window was minimized or maximized at save time, because
        /// WindowArea returns Empty in those states.
        /// </summary>
        Rectangle _savedWindowArea;

        public nint HWND { get { return _hWND; } }
        private nint _hWND = System.IntPtr.Zero;
        /// <summary>
        /// Target area for DisplayNewArea and DisplayThumbnailSelectedApp. Both return false while
        /// it is empty, that is, until SetAppNewArea stores a non-empty rectangle.
        /// </summary>
        private Rectangle _appNewArea = new Rectangle(0, 0, 0, 0);
        
        /********************************************************************
         * Constructor & Install specific
         * ******************************************************************/
        /// <summary>
        /// constructor
        /// callers must ensure that hWND is valid and is a top-level window
        /// </summary>
        /// <param name="hWND">hWND of external application process window</param>
        public ExternalApplication(nint hWND)
        {
            // The handle is stored before the two saves because both read the live window through
            // it.
            _hWND = hWND;
            SaveCurrentWindowArea();
            SaveCurrentWindowState();
        }

        /// <summary>
        /// Screen.FromHandle picks the monitor holding the largest part of the window.
        /// RestoreSavedState and DisplayNewArea do nothing unless that monitor is the primary one.
        /// </summary>
        public bool IsAppDisplayInLarkScreen => Screen.FromHandle(_hWND).Primary;

        public nint HWNDForThumbnailProcessingOnly => _hWND;
        /********************************************************************
         * Save & Restore
         * ******************************************************************/
        /// <summary>
        /// save/restore window state
        /// Minimized or Maximized or Regular(not Minimized nor Maximized)
        /// </summary>
        /// <returns>
        /// ApplicationWindowState
        /// Minimized or Maximized or Regular(not Minimized nor Maximized)
        /// </returns>
        public ExternalAppWinStates GetSavedWindowState()
        {
            return _savedWindowState;
        }
        public void SaveCurrentWindowState()
        {
            // WindowState never yields Minimized or SW_SHOWMINIMIZED, so a minimized window is
            // always saved as SW_SHOWMINNOACTIVE.
            _savedWindowState = WindowState;
        }

        /// <summary>
        /// save/restore window area
        /// default Rectangle.Empty
        /// </summary>
        /// <returns>
        /// Rectangle
        /// area size
        /// </returns>
        public Rectangle GetSavedWindowArea()
        {
            return _savedWindowArea;
        }
        public void SaveCurrentWindowArea()
        {
            // Stores Rectangle.Empty if the window is minimized or maximized at this moment.
            _savedWindowArea = WindowArea;
        }

        /// <summary>
        /// return ApplicationWindowState
        /// SW_SHOWMINNOACTIVE or Maximized or Restored(not SW_SHOWMINNOACTIVE nor Maximized)
        /// SW_SHOWMINNOACTIVE = Displays the window as a minimized window. 
        /// This value is similar to SW_SHOWMINIMIZED, except the window is not activated.
        /// </summary>
        public ExternalAppWinStates WindowState
        {
            get
            {
                // Minimized is tested first, so a window with both style bits set is reported as
                // minimized.
                if (IsMinimized) return ExternalAppWinStates.SW_SHOWMINNOACTIVE;
                else if(IsMaximized) return ExternalAppWinStates.Maximized;
                else return ExternalAppWinStates.Restored;
            }
        }

        /// <summary>
        /// return area value, Width & Height & X & Y
        /// IsMinimized or IsMaximized, Empty is returned
        /// </summary>
        public Rectangle WindowArea
        {
            get
            {
                // Both checks read the live GWL_STYLE bits, so the result reflects the window at
                // the moment of the call.
                if (IsMinimized || IsMaximized)
                {
                    return System.Drawing.Rectangle.Empty;
                }
                else
                {
                    RECT wa;
                    NativeMethods.GetWindowRect(_hWND, out wa);
                    // X is shifted right by lskymagincompensation pixels while Y, width and height
                    // are taken as they are. For example, a GetWindowRect of (100,50)-(900,650)
                    // gives X 110, Y 50, width 800 and height 600.
                    int lskymagincompensation = 10;
                    return new Rectangle()
                    {
                        X = wa.left + lskymagincompensation,
                        Y = wa.top,
                        Width = wa.right - wa.left,
                        Height = wa.bottom - wa.top
                    };
                }
            }
        }
        public bool IsCloaked => IsWindowCloaked(_hWND);
        public static bool IsWindowCloaked(nint hWND)
        {
            Int32 attributeRetVal = 0;
            // DwmGetWindowAttribute returns an HRESULT. Only a success result (0) combined with a
            // nonzero attribute value counts as cloaked, so a failed query reports the window as
            // not cloaked.
            if (0 == Win32.NativeMethods.DwmGetWindowAttribute(
                hWND,
                (int)DWMWINDOWATTRIBUTE.Cloaked,
                ref attributeRetVal,
                Marshal.SizeOf(typeof(Int32))) && 0 != attributeRetVal)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// In the Task Manager, the name that is displayed for an application 
        /// always looks like a process name, e.g. ExcelVDM.exe 
        /// but programmatically it is returned like a window title, 
        /// e.g.x zoo - Text Editor - [zoo.txt]
        /// </summary>
        /// <returns>
        ///  process name
        /// </returns>
        public string GetProcessName()
        {
            return GetProcessName(_hWND);
        }
        public static string GetProcessName(nint hWND)
        {
            try
            {
                //fix issue after click home icon in sample version OS, System.AccessViolationException throws
                int processID;

                // Maps the window to its owning process id and then to a Process. An exception
                // from either step, such as GetProcessById on a process that has already exited,
                // goes to the catch below.
                NativeMethods.GetWindowThreadProcessId(hWND, out processID);
                Process currenthwndProcess = Process.GetProcessById(processID);

                return currenthwndProcess == null ? "" : currenthwndProcess.ProcessName;
            }
            catch
            {
                // The failure is logged and an empty string is returned. Callers such as
                // IsManageable and IsApplicationFrameHost can therefore call string methods
                // without a null check.
                LogCodess.LOG_ERROR(LogCodess.ERROR_CODE.EXT_APP_GET_PROCESS_NAME_FAILED);
            }
            return "";
        }
        
        public static string GetUIElementCurrentName(nint hWND)
        {
            try
            {
                // UI Automation can throw for windows that are gone or inaccessible; the catch
                // logs the failure and returns an empty string instead.
                AutomationElement.AutomationElementInformation info = AutomationElement.FromHandle(hWND).Current;
                return info.Name;
            }
            catch
            {
                LogCodess.LOG_ERROR(LogCodess.ERROR_CODE.EXT_APP_GET_UI_ELEMENT_NAME_FAILED);
            }
            return "";
        }
        /// <summary>
        /// common processor for kind of UWP apps
        /// </summary>
        public static bool IsApplicationFrameHost(nint hWND)
        {
            // Case-insensitive substring match; an empty name from a failed lookup yields false.
            return GetProcessName(hWND).ToLower().Contains("applicationframehost");
        }

        /// <summary>
        /// External app window margins
        /// </summary>
        public RECT WindowMargins
        {
            get
            {
                RECT ExternalAppRect;
                NativeMethods.GetWindowRect(_hWND, out ExternalAppRect);

                RECT FrameMarginRect = WindowFrameMargins;

                // Each edge is the outer window rect minus the DPI-scaled extended frame bounds.
                // Example: a window rect with left 100 and right 900, and frame bounds with left
                // 107 and right 893, gives left -7 and right 7. When the DWM query fails the frame
                // rect is all zeros, so the margins equal the raw window rect.
                int left = ExternalAppRect.left - FrameMarginRect.left;
                int right = ExternalAppRect.right - FrameMarginRect.right;
                int top = ExternalAppRect.top - FrameMarginRect.top;
                int bottom = ExternalAppRect.bottom - FrameMarginRect.bottom;

                return new RECT(left, top, right, bottom);
            }
        }

        /// <summary>
        /// return window frame margin value, in pixel, on left & right & top & bottom edge
        /// return all zeros if DWMWA_EXTENDED_FRAME_BOUNDS, DWMWA_CAPTION_BUTTON_BOUNDS querying failed
        /// ref to https://software.imc.cz/en/news/neon-vs-legacy-thin-borders-windows-10-pitfall-stu/
        /// 
        /// https://docs.microsoft.com/zh-cn/windows/win32/dwm/customframe
        /// DWMWA_EXTENDED_FRAME_BOUNDS returns 16:9 arae in the right screen
        /// but DWMWA_CAPTION_BUTTON_BOUNDS returns correct 4:3 rect
        /// </summary>
        private RECT WindowFrameMargins
        {
            get
            {
                double DPIScalingDesktopX, DPIScalingDesktopY;
                // These scale factors divide the DWM frame bounds below. A zero factor is caught
                // per edge rather than here.
                DeviceEmbeddedDisplay.GetDPIScalingUsingHDC(out DPIScalingDesktopX, out DPIScalingDesktopY);

                int size = Marshal.SizeOf(typeof(RECT));
                RECT DWMExternalAppExtendedRect;
                //use Win32::DwmGetWindowAttribute to get the correct four values
                //in the right screen, the four values are the same value
                if (NativeMethods.DwmGetWindowAttribute(_hWND, (int)DWMWINDOWATTRIBUTE.ExtendedFrameBounds, out DWMExternalAppExtendedRect, size) != 0)
                {
                    // Any nonzero HRESULT from the ExtendedFrameBounds query returns an all-zero
                    // rect, and the DPI scaling is skipped.
                    DWMExternalAppExtendedRect.left = DWMExternalAppExtendedRect.top = DWMExternalAppExtendedRect.right = DWMExternalAppExtendedRect.bottom = 0;
                    return DWMExternalAppExtendedRect;
                }

                try
                {
                    // Dividing by a zero double gives infinity or NaN instead of throwing.
                    // Convert.ToInt32 then throws OverflowException, which is logged as
                    // DIVISION_BY_ZERO with the edge set to 0. Convert.ToInt32 rounds to nearest,
                    // so 301 / 1.5 = 200.67 becomes 201.
                    DWMExternalAppExtendedRect.left = Convert.ToInt32(DWMExternalAppExtendedRect.left / DPIScalingDesktopX);
                }
                catch
                {
                    LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.DIVISION_BY_ZERO);
                    DWMExternalAppExtendedRect.left = 0;
                }
                try
                {
                    // Same pattern as the left edge. Each edge fails and falls back to 0
                    // independently of the others.
                    DWMExternalAppExtendedRect.right = Convert.ToInt32(DWMExternalAppExtendedRect.right / DPIScalingDesktopX);
                }
                catch
                {
                    LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.DIVISION_BY_ZERO);
                    DWMExternalAppExtendedRect.right = 0;
                }
                try
                {
                    DWMExternalAppExtendedRect.top = Convert.ToInt32(DWMExternalAppExtendedRect.top / DPIScalingDesktopY);
                }
                catch
                {
                    LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.DIVISION_BY_ZERO);
                    DWMExternalAppExtendedRect.top = 0;
                }
                try
                {
                    DWMExternalAppExtendedRect.bottom = Convert.ToInt32(DWMExternalAppExtendedRect.bottom / DPIScalingDesktopY);
                }
                catch
                {
                    LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.DIVISION_BY_ZERO);
                    DWMExternalAppExtendedRect.bottom = 0;
                }
                return DWMExternalAppExtendedRect;
            }
        }

        /// <summary>
        /// Set from outside through SetIsLaunchedNeverFocusedYet. While it is true,
        /// RestoreSavedState and DisplayNewArea leave the window untouched.
        /// </summary>
        public bool IsLaunchedNeverFocusedYet { get; private set; }
        public void SetIsLaunchedNeverFocusedYet(bool value)
        {
            IsLaunchedNeverFocusedYet = value;
        }

        /********************************************************************
         * device A functions for ExternalApplication
         * ******************************************************************/
        /// <summary>
        /// determines whether the given window handle is equal to this
        /// hWND instance
        /// </summary>
        /// <param name="hWND"> i.e. a hWND </param>
        public bool Equals(IntPtr hWND)
        {
            // A zero handle never matches, even when this instance itself holds zero.
            if (IntPtr.Zero == hWND) return false;
            return _hWND == hWND;
        }

        /// <summary>
        /// determines whether the given external application 
        /// is equal to this external application instance
        /// </summary>
        /// <param name="app"> i.e. another external application </param>
        public bool Equals(ExternalApplication app)
        {
            // Compares handles only, so two instances wrapping the same window are equal. This is
            // an overload, so object.Equals and GetHashCode keep their default behaviour.
            if (app == null) return false;
            return _hWND == (IntPtr)app._hWND;
        }

        //
        // Summary:
        //     Activates and displays the window. If the window is minimized or maximized,
        //     the system restores it to its original size and position. An application should
        //     specify this flag when restoring a minimized window.
        public void Restore()
        {
            NativeMethods.ShowWindow(_hWND, ShowWindowCommands.SW_RESTORE);
        }

        public void Minimize()
        {
            NativeMethods.ShowWindow(_hWND, ShowWindowCommands.SW_SHOWMINIMIZED);
        }

        public void Maximize()
        {
            NativeMethods.ShowWindow(_hWND, ShowWindowCommands.SW_MAXIMIZE);
        }

        public void SetAsForeground()
        {
            NativeMethods.SetForegroundWindow(_hWND);
        }

        /// <summary>
        /// visible,not minimized, not maximized, not application mode, not popup mode, not show cloaked window, etc
        /// </summary>
        /// <param name="hWND"></param>
        /// <param name="CheckCloacked"></param>
        public static bool IsManageable(IntPtr hWND, bool CheckCloacked = true)
        {
            //windows topology is primary, but the hWND screen is secondary
            if (DeviceEmbeddedDisplay.IsPrimary && !Screen.FromHandle(hWND).Primary) return false;
            //handle Restructuring OS windows, these windows are not always cloacked
            int styleMask = ~((int)Win32.WindowStyles.WS_MAXIMIZE | (int)Win32.WindowStyles.WS_THICKFRAME);
            // styleMask keeps every style bit except WS_MAXIMIZE and WS_THICKFRAME. The window is
            // rejected when all of those remaining bits are set in its style.
            if (styleMask == (NativeMethods.GetWindowLong(hWND, (int)GetWindowLongFlags.GWL_STYLE) & styleMask)) return false;
            // A window must have both WS_MAXIMIZEBOX and WS_THICKFRAME to pass; each test reads
            // GWL_STYLE again.
            if (0 == (NativeMethods.GetWindowLong(hWND, (int)GetWindowLongFlags.GWL_STYLE) & (int)Win32.WindowStyles.WS_MAXIMIZEBOX)) return false;
            if (0 == (NativeMethods.GetWindowLong(hWND, (int)GetWindowLongFlags.GWL_STYLE) & (int)Win32.WindowStyles.WS_THICKFRAME)) return false;
            //the wsvisible seems does not work as expectation
            //Even if the window is not visible, this section returns TRUE.To determine whether a window is actually visible, 
            //the application must verify that all the window's parents are visible. 
            //This can be done using a simple loop.
            if (!NativeMethods.IsWindowVisible(hWND)) return false;
            // The taskbar window is excluded by its class name.
            if (hWND == NativeMethods.FindWindow("Shell_TrayWnd", null)) return false;
            // Passing CheckCloacked as false lets a caller accept cloaked windows.
            if (CheckCloacked && IsWindowCloaked(hWND)) return false;
            // Windows with no title text are rejected.
            if (0 >= NativeMethods.GetWindowTextLength(hWND)) return false;

            // Comparisons are lowercased: the name must not be exactly "idle" or contain
            // "modeswitcher". An empty name from a failed lookup passes both checks.
            string processname = GetProcessName(hWND);
            if (processname.ToLower().Equals("idle")) return false;
            if (processname.ToLower().Contains("modeswitcher")) return false;

            return true;
        }

        /// <summary>
        /// Accepts any of the three minimized enum values, although WindowState in this class only
        /// ever produces SW_SHOWMINNOACTIVE.
        /// </summary>
        public bool IsSavedAsMinimizeState => (_savedWindowState == ExternalAppWinStates.Minimized || _savedWindowState == ExternalAppWinStates.SW_SHOWMINNOACTIVE || _savedWindowState == ExternalAppWinStates.SW_SHOWMINIMIZED);
        public bool IsSavedAsMaximizeState => (_savedWindowState == ExternalAppWinStates.Maximized);

        /// <summary>
        /// Minimized or not
        /// new to v1.0.3.50
        /// </summary>
        public bool IsMinimized => IsMinimizeState(_hWND);
        public static bool IsMinimizeState(nint hWDND)
        {
            return 0 != (NativeMethods.GetWindowLong(hWDND, (int)GetWindowLongFlags.GWL_STYLE) & (int)Win32.WindowStyles.WS_MINIMIZE);
        }

        /// <summary>
        /// Maximized or not
        /// </summary>
        public bool IsMaximized => IsMaximizeState(_hWND);
        public static bool IsMaximizeState(nint hWND)
        {
            return 0 != (NativeMethods.GetWindowLong(hWND, (int)GetWindowLongFlags.GWL_STYLE) & (int)Win32.WindowStyles.WS_MAXIMIZE);
        }

        /// <summary> Set the external application with area and flag  </summary>
        /// <param name="windowclientarea"></param>
        /// <param name="setwindowposflag"></param>
        /// <remarks>
        /// call IsMinimized or IsMaximized before setting
        /// </remarks>
        public void SetPositionWithBorder(Rectangle windowclientarea, int setwindowposflag)
        {
            // Runs three steps in this order. It grows the requested area by the frame margins,
            // places the window there, then corrects a window that ended up larger than requested
            // on one of the two screen halves.
            Rectangle window = GetComputedExtAppWindowAreaWithBorder(windowclientarea);

            SetPosition(window, setwindowposflag);

            ApplyOffset(windowclientarea, window, setwindowposflag);
        }

        /// <summary> Set the external application with area and flag  </summary>
        /// <param name="area"></param>
        /// <param name="flag"></param>
        /// <remarks>
        /// call IsMinimized or IsMaximized before setting
        /// </remarks>
        public void SetPosition(Rectangle area, int flag)
        {
            // Positioning a minimized or maximized window is still attempted; only a warning is
            // logged beforehand.
            if (IsMinimized || IsMaximized) LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.APPLICATION_ISMINIMIZED_NEED_TO_RESTORE, IsMinimized ? 1 : 0);
            if (IsMinimized || IsMaximized) LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.APPLICATION_ISMAXIMIZED_NEED_TO_RESTORE, IsMaximized ? 1 : 0);
            // The zero insert-after handle is HWND_TOP, so without SWP_NOZORDER in flag the window
            // is also brought to the top of the z-order.
            NativeMethods.SetWindowPos(_hWND, IntPtr.Zero, area.X, area.Y, area.Width, area.Height, flag);
            // The result is checked by reading back the window rect. A mismatch only logs
            // APPLICATION_NEEDS_REPOSITION and is not retried.
            if (!IsReplacedPlaceCorrect(area)) LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.APPLICATION_NEEDS_REPOSITION);
        }

        private void RestoreSavedPosition()
        {
            // Flag 0 sets no SWP flags, so position, size and z-order are all applied. An Empty
            // saved area passes zeros for all four values.
            SetPosition(GetSavedWindowArea(), 0);
        }

        private bool IsReplacedPlaceCorrect(Rectangle basiswindowarea)
        {
            RECT currentWindowArea;
            NativeMethods.GetWindowRect(_hWND, out currentWindowArea);
            // Converts the actual rect through the same margin adjustment used for the request,
            // then compares the two with Rectangle.Equals, which tests all four fields.
            Rectangle windowAreaRect = GetComputedExtAppWindowAreaWithBorder(currentWindowArea);
            return basiswindowarea.Equals(windowAreaRect) ;
        }

        private Rectangle GetComputedExtAppWindowAreaWithBorder(RECT windowclientarea)
        {
            Rectangle area = new Rectangle(windowclientarea.left, windowclientarea.top, windowclientarea.right - windowclientarea.left, windowclientarea.bottom - windowclientarea.top);
            return GetComputedExtAppWindowAreaWithBorder(area);
        }
        private Rectangle GetComputedExtAppWindowAreaWithBorder(Rectangle windowclientarea)
        {
            // WindowMargins is re-queried on each of these four lines, repeating the GetWindowRect
            // and DWM calls. Example: with margins left -7, top 0, right 7 and bottom 7, the area
            // (0,0,800,600) becomes (-7,0,814,607).
            int left_offset = windowclientarea.Left + WindowMargins.left;
            int top_offset = windowclientarea.Top + WindowMargins.top;
            int width_offset = windowclientarea.Width + (WindowMargins.right - WindowMargins.left);
            int height_offset = windowclientarea.Height + (WindowMargins.bottom - WindowMargins.top);
            return new Rectangle(left_offset, top_offset, width_offset, height_offset);
        }

        private void ApplyOffset(Rectangle windowclientarea, Rectangle supposedWindowArea, int setwindowposflag)
        {
            // Acts only when the requested area exactly equals RightHalfScreenArea or
            // BottomHalfScreenArea of a new LarkScreenArea; any other area returns at once.
            LarkScreenArea larkscreenArea = new LarkScreenArea();
            bool isRightHalfArea = larkscreenArea.RightHalfScreenArea() == windowclientarea;
            bool isBottomHalfArea = larkscreenArea.BottomHalfScreenArea() == windowclientarea;
            if (!isRightHalfArea && !isBottomHalfArea) return;

            RECT currentWindowArea;
            NativeMethods.GetWindowRect(_hWND, out currentWindowArea);

            int currentWindowWidth = currentWindowArea.right - currentWindowArea.left;
            int currentWindowHeight = currentWindowArea.bottom - currentWindowArea.top;

            int offsetX = 0, offsetY = 0;
            // If the window came out wider than asked, X moves left by the excess. For example,
            // supposed X 960 and width 814 with an actual width of 900 gives offset 86 and X 874.
            // If the window keeps width 900, its right edge stays at 1774.
            if ((currentWindowWidth > supposedWindowArea.Width) && isRightHalfArea)
            {
                offsetX = currentWindowWidth - supposedWindowArea.Width;
            }
            // The bottom-half case does the same vertically, moving Y up by the extra height.
            if ((currentWindowHeight > supposedWindowArea.Height) && isBottomHalfArea)
            {
                offsetY = currentWindowHeight - supposedWindowArea.Height;
            }
            // SetPosition is called a second time only when an offset exists. It passes the
            // supposed size, not the measured one.
            if (0 != offsetX || 0 != offsetY)
            {
                supposedWindowArea.X -= offsetX;
                supposedWindowArea.Y -= offsetY;
                Rectangle offsetWindow = supposedWindowArea;
                SetPosition(offsetWindow, setwindowposflag);
            }
        }

        /// <summary>
        /// Restore the application according to the
        /// previous saved state.
        /// Following info is saved as this app enters to primary screen
        ///  - window margins
        ///  - window state
        ///  - window area (size and position)
        /// 
        /// Following info is restored by calling this function
        ///  - window area
        ///  - window state
        /// </summary>
        /// <see cref="SaveCurrentWindowState"/>
        /// <see cref="SaveCurrentWindowArea"/>
        public void RestoreSavedState()
        {
            // skip if the application never got focused even once since it is launched
            if (IsLaunchedNeverFocusedYet) return;

            // restore position and window state
            if (!IsAppDisplayInLarkScreen) return;
            // Saved minimized and maximized states return early when the window already matches.
            // Otherwise the window is restored first and then minimized or maximized.
            if (IsSavedAsMinimizeState)
            {
                if (IsMinimized) return;
                Restore();
                Minimize();
                return;
            }
            if (IsSavedAsMaximizeState)
            {
                if (IsMaximized) return;
                Restore();
                Maximize();
                return;
            }

            // A normal saved state first clears any minimized or maximized state so SetPosition
            // acts on a normal window, then applies the saved area.
            if (IsMinimized) Restore();
            if (IsMaximized) Restore();
            RestoreSavedPosition();
        }

        public void SetAppNewArea(Rectangle appnewarea)
        {
            _appNewArea = appnewarea;
        }

        public bool DisplayNewArea(int flag)
        {
            // The guards run in order: no target area, never focused, not on the primary screen,
            // or minimized. Each returns false without moving the window, while a maximized window
            // is restored and then moved.
            if (_appNewArea.IsEmpty) return false;
            if (IsLaunchedNeverFocusedYet) return false;
            // do not re-position if the app is not in work position
            if (!IsAppDisplayInLarkScreen) return false;
            // do not re-position if the app is minimized
            if (IsMinimized) return false;
            // if the app is maximized, restore it first
            if (IsMaximized) Restore();
            
            SetPositionWithBorder(_appNewArea, flag);

            return true;
        }

        /// <summary>
        /// used for normal DisplayNewArea & thumbnail new area display
        /// </summary>
        /// <param name="flag"></param>
        public bool DisplayThumbnailSelectedApp(int flag)
        {
            // Unlike DisplayNewArea, this skips the focus and screen checks and restores minimized
            // windows too. It moves the window whenever a target area is set.
            if (_appNewArea.IsEmpty) return false;
            if (IsMinimized || IsMaximized) Restore();
            SetPositionWithBorder(_appNewArea, flag);

            return true;
        }
    }
}
