/*
 * Turns screen-mode messages into on-screen action along two separate paths.
 * Notify(UISCREENMESSAGE) opens the settings menu or the on-fold menu, creating the window on the
 * WPF UI thread through the application dispatcher. Notify() picks a DisplayMode for the stored
 * view and calls Display on it. The choices are the dock and undock modes, a single-screen mode,
 * split modes whose halves are chosen here, and split modes with a thumbnail area. The constructor
 * used decides which message fields are filled, and each case of Notify() reads only the message
 * that matches its view.
 */
using ModeSwitcher.Utilities;
using System;

namespace ModeSwitcher
{
    public class ViewDisplay
    {
        #region Fields
        /// <summary>
        /// Selects the branch taken in Notify(); it comes from the message passed to the
        /// constructor.
        /// </summary>
        private ScreenModeViews _screenModeViewToDisplay;

        /// <summary>
        /// Per-view payloads. The SCREENMODEMESSAGE constructor fills all four, while the single
        /// and split constructors fill only their own and leave the rest at default values.
        /// </summary>
        private SINGLESCREENMESSAGE _singleScreenMessage;
        private SPLITSCREENMESSAGE _splitScreenMessage;
        private UNDOCKSCREENMESSAGE _undockScreenMessage;
        private DOCKSCREENMESSAGE _dockScreenMessage;
        #endregion

        #region Constructors
        public ViewDisplay(SCREENMODEMESSAGE msg)
        {

            _screenModeViewToDisplay = msg.ScreenModeViewToDisplay;
            _singleScreenMessage = msg.SingleScreenMessage;
            _splitScreenMessage = msg.SplitScreenMessage;
            _undockScreenMessage = msg.UndockScreenMessage;
            _dockScreenMessage = msg.DockScreenMessage;
        }
        /// <summary>
        /// Leaves every field at its default; Notify(UISCREENMESSAGE) uses no stored state, so this
        /// form is enough for opening menus.
        /// </summary>
        public ViewDisplay()
        {

        }

        /// <summary>
        /// Stores the message and takes the view to display from it, so Notify() reaches the
        /// single-screen case.
        /// </summary>
        public ViewDisplay(SINGLESCREENMESSAGE msg)
        {

            _singleScreenMessage = msg;
            _screenModeViewToDisplay = msg.ScreenModeViewToDisplay;
        }

        /// <summary>
        /// Stores the message and takes the view from it; the split and thumbnail cases of Notify()
        /// write their areas into this message.
        /// </summary>
        public ViewDisplay(SPLITSCREENMESSAGE msg)
        {
           
            _splitScreenMessage = msg;
            _screenModeViewToDisplay = msg.ScreenModeViewToDisplay;
        }
        
        #endregion

        #region Public Methods
        /// <summary>
        /// Notify is used to open the requested menu window (settings menu or on-fold menu)
        /// </summary>
        public void Notify(UISCREENMESSAGE message)
        {
            // Values other than SettingMenu and OnFoldMenu open nothing.
            switch (message.MSWindowToDisplay)
            {
                case ModeSwitcherWindows.SettingMenu:
                    {
                        // Dispatcher.Invoke runs window creation synchronously on the UI thread
                        // and rethrows any exception from it here, where it is logged and
                        // swallowed so the caller carries on.
                        try
                        {
                            App.Current.Dispatcher.Invoke(() => OpenSettingsMenuWindow());
                        }
                        catch
                        {
                            LogCodess.LOG_ERROR(LogCodess.ERROR_CODE.MENUSETTING_UI_DISPATCH_FAILED, 0);
                        }

                        break;
                    }

                case ModeSwitcherWindows.OnFoldMenu:
                    {
                        try
                        {
                            App.Current.Dispatcher.Invoke(() => OpenOnFoldMenuWindow(message));
                        }
                        catch
                        {
                            LogCodess.LOG_ERROR(LogCodess.ERROR_CODE.ONFOLMENU_UI_DISPATCH_FAILED, 0);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Open the on-fold menu window
        /// </summary>
        private void OpenOnFoldMenuWindow(UISCREENMESSAGE msg)
        {
            View.UIOnfoldMenu newWindow;
            // When the menu is opened from the tray icon, it is placed at the cursor position
            // scaled by ViewUtility; otherwise the window's parameterless constructor decides its
            // placement.
            if (msg.isSysTrayIconClicked)
            {
                newWindow = new View.UIOnfoldMenu(ViewUtility.GetScaledCursorCoordinate());
            }
            else
            {
                newWindow = new View.UIOnfoldMenu();
            }
            newWindow.Show();
        }

        /// <summary>
        /// Open the settings menu window at the cursor position
        /// </summary>
        private void OpenSettingsMenuWindow()
        {
            var newWindow = new View.UISettingsMenu(ViewUtility.GetScaledCursorCoordinate());
            newWindow.Show();
        }

        /// <summary>
        /// Notify is used to display the current screen mode view.
        /// </summary>
        public void Notify()
        {
            // Both area helpers are created on every call, but only the split and thumbnail cases
            // use them.
            var larkScreenArea = new View.LarkScreenArea();
            var larkThumnailDisplayArea = new View.LarkThumbnailDisplayArea();

            View.DisplayMode displayMode = null;
            // Flipped split views share the layout of their unflipped counterparts; for example,
            // SplitRL and SplitFlippedRL both put the active app in the right half and the
            // thumbnails in the left.
            switch (_screenModeViewToDisplay)
            {
                case ScreenModeViews.Docked:
                    displayMode = new View.KeyboardDockedDisplayMode(_dockScreenMessage);
                    break;

                case ScreenModeViews.Undocked:
                    displayMode = new View.KeyboardUndockedDisplayMode(_undockScreenMessage);
                    break;

                case ScreenModeViews.Single:
                    displayMode = new View.SingleScreenDisplayMode(_singleScreenMessage);
                    break;

                case ScreenModeViews.SplitRL:
                case ScreenModeViews.SplitFlippedRL:
                    // The split message is updated in place with both areas before it is handed to
                    // the display mode.
                    _splitScreenMessage.ActiveAppScreenArea = larkScreenArea.RightHalfScreenArea();
                    _splitScreenMessage.ThumbnailScreenArea = larkScreenArea.LeftHalfScreenArea();
                    displayMode = new View.SplitScreenDisplayMode(_splitScreenMessage);
                    break;

                case ScreenModeViews.SplitLR:
                case ScreenModeViews.SplitFlippedLR:
                    _splitScreenMessage.ActiveAppScreenArea = larkScreenArea.LeftHalfScreenArea();
                    _splitScreenMessage.ThumbnailScreenArea = larkScreenArea.RightHalfScreenArea();
                    displayMode = new View.SplitScreenDisplayMode(_splitScreenMessage);
                    break;

                case ScreenModeViews.SplitTB:
                case ScreenModeViews.SplitFlippedTB:
                    _splitScreenMessage.ActiveAppScreenArea = larkScreenArea.TopHalfScreenArea();
                    _splitScreenMessage.ThumbnailScreenArea = larkScreenArea.BottomHalfScreenArea();
                    displayMode = new View.SplitScreenDisplayMode(_splitScreenMessage);
                    break;

                case ScreenModeViews.SplitBT:
                case ScreenModeViews.SplitFlippedBT:
                    _splitScreenMessage.ActiveAppScreenArea = larkScreenArea.BottomHalfScreenArea();
                    _splitScreenMessage.ThumbnailScreenArea = larkScreenArea.TopHalfScreenArea();
                    displayMode = new View.SplitScreenDisplayMode(_splitScreenMessage);
                    break;

                // Thumbnail layouts set three areas. The active app gets one half, the selected
                // thumbnail app gets the other half of the screen, and the thumbnail strip takes
                // the matching half of the thumbnail display area. For example, ThumbnailLR puts
                // the active app on the left and both thumbnail areas on the right.
                case ScreenModeViews.ThumbnailLR:
                    _splitScreenMessage.ActiveAppScreenArea = larkScreenArea.LeftHalfScreenArea();
                    _splitScreenMessage.ThumbnailSelectedAppArea = larkScreenArea.RightHalfScreenArea();
                    _splitScreenMessage.ThumbnailScreenArea = larkThumnailDisplayArea.RightHalfScreenArea();
                    displayMode = new View.SplitScreenWithThumbnailDisplayMode(_splitScreenMessage);
                    break;

                case ScreenModeViews.ThumbnailTB:
                    _splitScreenMessage.ActiveAppScreenArea = larkScreenArea.TopHalfScreenArea();
                    _splitScreenMessage.ThumbnailSelectedAppArea = larkScreenArea.BottomHalfScreenArea();
                    _splitScreenMessage.ThumbnailScreenArea = larkThumnailDisplayArea.BottomHalfScreenArea();
                    displayMode = new View.SplitScreenWithThumbnailDisplayMode(_splitScreenMessage);
                    break;

                case ScreenModeViews.ThumbnailFlippedRL:
                    _splitScreenMessage.ActiveAppScreenArea = larkScreenArea.RightHalfScreenArea();
                    _splitScreenMessage.ThumbnailSelectedAppArea = larkScreenArea.LeftHalfScreenArea();
                    _splitScreenMessage.ThumbnailScreenArea = larkThumnailDisplayArea.LeftHalfScreenArea();
                    displayMode = new View.SplitScreenWithThumbnailDisplayMode(_splitScreenMessage);
                    break;

                case ScreenModeViews.ThumbnailFlippedBT:
                    _splitScreenMessage.ActiveAppScreenArea = larkScreenArea.BottomHalfScreenArea();
                    _splitScreenMessage.ThumbnailSelectedAppArea = larkScreenArea.TopHalfScreenArea();
                    _splitScreenMessage.ThumbnailScreenArea = larkThumnailDisplayArea.TopHalfScreenArea();
                    displayMode = new View.SplitScreenWithThumbnailDisplayMode(_splitScreenMessage);
                    break;

                // Tablet mode returns before any display mode is built, so no window is moved.
                case ScreenModeViews.TabletMode:
                    //Nothing to display in tablet mode
                    return;
                // Any view not listed above falls back to the single-screen mode with the
                // single-screen message.
                default:
                    displayMode = new View.SingleScreenDisplayMode(_singleScreenMessage);
                    break;
            }

            // Every case that reaches this line has assigned a mode. Display runs on the calling
            // thread, unlike the menu path, which goes through the dispatcher.
            displayMode?.Display();
        }
        #endregion
    }
}
