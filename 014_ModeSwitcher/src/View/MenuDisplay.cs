/*
 * Rearranges external application windows when the keyboard docks or undocks. ViewDisplay builds a
 * KeyboardDockedDisplayMode or KeyboardUndockedDisplayMode from the matching screen message and
 * calls Display on it once. Docking switches the embedded display to its dock setting, disables
 * auto rotation and waits up to three seconds for the new resolution. It then maximizes the active
 * app and repositions the others. Undocking reverts the display and rotation settings, waits for
 * the height to change, and restores each app's saved state. ScreenArea declares rectangle shapes
 * whose base versions return empty rectangles.
 */
using System.Runtime.ExceptionServices;
using System.Security;

namespace ModeSwitcher.View
{
    #region namespaces
    using ModeSwitcher.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Forms;
    #endregion

    #region public methods

    /// <summary>
    /// Base for display modes; its Display does nothing, so the derived modes' final base.Display()
    /// call has no effect.
    /// </summary>
    public abstract class DisplayMode
    {
        public virtual void Display() { }
    }
    #endregion

    #region screenarea
    /// <summary>
    /// This class defines various are shapes required for the individual display mode.
    /// </summary>
    public abstract class ScreenArea
    {
        /// <summary>
        /// Each area method returns an empty rectangle (zero position and size) unless a derived
        /// class overrides it.
        /// </summary>
        public virtual System.Drawing.Rectangle DisplayArea()
        {
            return new System.Drawing.Rectangle();
        }

        public virtual System.Drawing.Rectangle LeftHalfScreenArea()
        {
            return new System.Drawing.Rectangle();
        }
        public virtual System.Drawing.Rectangle RightHalfScreenArea()
        {
            return new System.Drawing.Rectangle();
        }
        public virtual System.Drawing.Rectangle TopHalfScreenArea()
        {
            return new System.Drawing.Rectangle();
        }
        public virtual System.Drawing.Rectangle BottomHalfScreenArea()
        {
            return new System.Drawing.Rectangle();
        }

        public virtual System.Drawing.Rectangle DockScreenArea()
        {
            return new System.Drawing.Rectangle();
        }
    }
    #endregion

    public class KeyboardDockedDisplayMode : DisplayMode
    {
        #region Fields
        /// <summary>
        /// App that is maximized and brought to the foreground after docking; when null, no app is
        /// maximized.
        /// </summary>
        private ExternalApplication _activeApp;
        private List<ExternalApplication> _extAppList = new List<ExternalApplication>();
        #endregion
        #region constructor
        /// <summary>
        /// The message's list replaces the empty list created by the field initializer.
        /// </summary>
        public KeyboardDockedDisplayMode( DOCKSCREENMESSAGE msg)
        {
            _extAppList = msg.ExtAppList;
            _activeApp = msg.ActiveExtApp;
        }
        #endregion
        #region public method
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        public override void Display()
        {
            // Display and rotation settings change first, so the geometry applied below is based
            // on the docked resolution.
            DeviceEmbeddedDisplay.SetScreenToDockDisplay();
            OSRegistry.DisableAutoRotation();
            Screen screen= DeviceEmbeddedDisplay.GetScreen();
            // dpiY scales the screen height in the wait below, which succeeds when Bounds.Height *
            // dpiY equals exactly 1006; for example, a height of 1006 at a scale of 1.0 passes.
            DeviceEmbeddedDisplay.GetDPIScalingUsingHDC(out double dpiX, out double dpiY);

            //Wait until the rotation happen before we maximize.
            if (!SpinWait.SpinUntil(() => GetScreenInfo(ref screen).Bounds.Height * dpiY == 1006d, 3000))
            {
                // On timeout the failure is logged and layout continues anyway; screen still holds
                // the last polled value, because GetScreenInfo writes it through the captured
                // variable on every check.
                LogCodess.LOG_ERROR(LogCodess.ERROR_CODE.DOCKSCREEN_DOCKRES_CHECK_SPIN_WAIT_TIMEOUT_REACHED, 0);
            }

            //When the Active App is not maximized
            MaximizeActiveApp();

            //Restore External Apps
            foreach (ExternalApplication _extAPP in _extAppList)
            {
                // Skips the active app, already handled above, and apps never focused since
                // launch. Maximized apps are re-maximized, non-minimized apps are fitted to the
                // working area, and minimized apps are left alone.
                if (!_extAPP.Equals(_activeApp) && !_extAPP.IsLaunchedNeverFocusedYet)
                {
                    if (_extAPP.IsMaximized)
                    {
                        _extAPP.Maximize();
                    }
                    else if (!_extAPP.IsMinimized)
                    {
                        // screen is the last value from the wait's polling; if it is null, the app
                        // keeps its position and a warning is logged.
                        if (screen != null)
                        {
                            _extAPP.SetPositionWithBorder(screen.WorkingArea, 0);
                        }
                        else
                        {
                            LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.DOCKED_SCREEN_SCREEN_GET_FAILED, 0);
                        }
                    }
                }
            }

            base.Display();
        }
        #endregion
        #region private methoid
        /// <summary>
        /// Acts only when there is an active app that is not already maximized; the app is
        /// restored, maximized, then brought to the foreground.
        /// </summary>
        private void MaximizeActiveApp()
        {
            // If not maximized, show the app maximized.
            if (_activeApp != null && !_activeApp.IsMaximized)
            {
                _activeApp.Restore();
                _activeApp.Maximize();
                _activeApp.SetAsForeground();
            }
        }
        /// <summary>
        /// Refreshes the caller's screen variable through ref and returns the same value, so the
        /// spin-wait condition both tests and keeps the newest Screen.
        /// </summary>
        private System.Windows.Forms.Screen GetScreenInfo(ref System.Windows.Forms.Screen screen)
        {
            screen = DeviceEmbeddedDisplay.GetScreen();
            return screen;
        }
        #endregion
    }

    public class KeyboardUndockedDisplayMode : DisplayMode
    {
        private List<ExternalApplication> _extAppList = new List<ExternalApplication>();

        /// <summary>
        /// There is no active app here; every app in the list is treated the same way.
        /// </summary>
        public KeyboardUndockedDisplayMode( UNDOCKSCREENMESSAGE msg)
        {
            _extAppList = msg.ExtAppList;
        }
        [HandleProcessCorruptedStateExceptions,SecurityCritical]
        public override void Display()
        {
            try
            {
               
                DeviceEmbeddedDisplay.SetScreenToUndockDisplay();
                // Display and rotation revert before the wait, which lasts up to 3000 ms for the
                // height to differ from 1006; a timeout is logged and restoration continues.
                OSRegistry.RevertAutoRotation();
                //Resuming external apps after rotation
                if (!SpinWait.SpinUntil(() => DeviceEmbeddedDisplay.GetScreen().Bounds.Height != 1006, 3000))
                {
                    LogCodess.LOG_ERROR(LogCodess.ERROR_CODE.UNDOCKSCREEN_UNDOCKRES_CHECK_SPIN_WAIT_TIMEOUT_REACHED, 0);
                }

                // A null app list skips restoration and returns after the no-op base call.
                if (_extAppList == null)
                {
                    base.Display();
                    return;
                }

                foreach (var ext in _extAppList)
                {
                    // Apps never focused since launch are left as they are; the others go back to
                    // their saved state.
                    if (!ext.IsLaunchedNeverFocusedYet)
                    { ext.RestoreSavedState(); }
                }
            }
            catch (AccessViolationException ex)
            {
                // An AccessViolationException from any step above is printed and logged, and the
                // method still reaches base.Display. On .NET Framework, the
                // HandleProcessCorruptedStateExceptions attribute lets this catch receive it.
                Console.WriteLine(ex.Message);  //To check AccessViolationException
                LogCodess.LOG_ERROR(LogCodess.ERROR_CODE.UNDOCK_ACCESS_VIOLATION_EXCEPTION, 0);  //To check AccessViolationException
            }

            base.Display();
        }
    }

}
