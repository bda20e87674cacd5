/*
 * Shows a popup menu with three view-mode buttons and a settings button. The view model in
 * DataContext receives mode changes and timer stops. When the window loads, it closes any other
 * open instance of itself and any open UISettingsMenu, then registers itself in the static
 * onfoldMenu field. It clears that field again when it closes. The current mode is painted with a
 * blue or high-contrast brush. The window closes itself when it loses focus while the pointer is
 * outside it, or after it opens the settings window.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ModeSwitcher.Properties;
using ModeSwitcher.Utilities;
using ModeSwitcher.ViewModel;

namespace ModeSwitcher.View
{
    /// <summary>
    /// Interaction logic for UI_OnfoldMenu.xaml
    /// </summary>
    public partial class UIOnfoldMenu
    {
        /// <summary>
        /// HEX_BLUE marks the button for the current or just-chosen mode. HEX_DARKGREY is painted
        /// on the other two buttons when one is clicked.
        /// </summary>
        private const string HEX_BLUE = "#3399fe";
        private const string HEX_DARKGREY = "#696969";

        /// <summary>
        /// Holds the currently open menu. Window_Loaded sets it and Window_Closing clears it, and
        /// UISettingsMenu reads it so it can close this menu when it opens.
        /// </summary>
        internal static UIOnfoldMenu onfoldMenu;
        /// <summary>
        /// The getter reads UISettingsMenu.settingMenu on each access, so it gives whichever
        /// settings window is registered at that moment.
        /// </summary>
        private static UISettingsMenu settingsMenu => UISettingsMenu.settingMenu;

        //Open UI_OnfoldMenu window directly
        public UIOnfoldMenu()
        {
            InitializeComponent();
            System.Drawing.Rectangle area = ViewUtility.GetScaledDeviceScreenWorkingArea();
            const long Padding = 10;

            // Places the window at the bottom-right of the working area, with 2×Padding on the
            // right and Padding below. Example: area X=0, Width=1920, window Width=300 gives Left
            // = 1920 − 320 = 1600; area Y=0, Height=1040, window Height=400 gives Top = 1040 − 410
            // = 630.
            Left = Convert.ToInt32(area.X + area.Width - (this.Width + Padding * 2));
            Top = Convert.ToInt32(area.Y + area.Height - (this.Height + Padding));

            // A UI culture name containing "ar" or "he" moves the window to the left edge at Left
            // = 20, keeps the same Top and mirrors the layout.
            if (Thread.CurrentThread.CurrentUICulture.ToString().Contains("ar") || Thread.CurrentThread.CurrentUICulture.ToString().Contains("he"))
            {
                Left = Padding * 2;
                Top = Convert.ToInt32(area.Y + area.Height - (this.Height + Padding));
                FlowDirection = FlowDirection.RightToLeft;
            }
        }

        //Open UI_OnfoldMenu window when button clicked
        public UIOnfoldMenu(Point coordinates)
        {
            InitializeComponent();
            // ViewUtility positions the window from the click point, so this constructor does no
            // padding math and only mirrors the flow for right-to-left cultures.
            ViewUtility.SetUIWindowAreaOnIconClicked(this, coordinates);
            if (Thread.CurrentThread.CurrentUICulture.ToString().Contains("ar") || Thread.CurrentThread.CurrentUICulture.ToString().Contains("he"))
            {
                FlowDirection = FlowDirection.RightToLeft;
            }
        }

        //Handle Loaded Event
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //Keep Only One UI Window Instance
            if (onfoldMenu != null)
            {
                // Closing the previous menu runs its Window_Closing, which nulls onfoldMenu.
                // Registering this window only after both Close calls keeps that handler from
                // clearing the reference to the new window.
                onfoldMenu.Close();
            }

            if (settingsMenu != null)
            {
                // Opening this menu also dismisses the settings window, so only one of the two
                // popups is visible at a time.
                settingsMenu.Close();
            }

            onfoldMenu = this;
            Activate();
            // The view-model wiring, selection painting and high-contrast colours only run when
            // DataContext is a ViewModelOnfoldMenu. The view model is handed a delegate to this
            // window's Close.
            if (DataContext is ViewModelOnfoldMenu Vm)
            {
                //Handler For Closing
                Vm._onLoad.Execute(new Action(Close));

                //Icon Display Modes Selection Info
                GetSelectedMode();

                //Display Modes Color for High Contrast User
                if (SystemParameters.HighContrast == true)
                {
                    // Each system colour is turned into its string form and parsed back by
                    // BrushConverter to get a brush in place of the XAML colours.
                    SettingButton.Background = (Brush)(new BrushConverter().ConvertFrom(SystemColors.ControlDarkColor.ToString()));
                    Border.Background = (Brush)(new BrushConverter().ConvertFrom(SystemColors.WindowBrush.Color.ToString()));
                    Btn_Close.Foreground = (Brush)(new BrushConverter().ConvertFrom(SystemColors.WindowTextBrush.Color.ToString()));
                    MSTitle.Foreground = (Brush)(new BrushConverter().ConvertFrom(SystemColors.WindowTextBrush.Color.ToString()));
                }
            }
        }

        //Get Selection Modes Information From Registry Current User
        private void GetSelectedMode()
        {
            // A new view model instance is created here to read the stored mode, separate from
            // DataContext. Only the button for that mode is painted; an unmatched mode leaves all
            // three buttons at their XAML backgrounds.
            var vm = new ViewModelOnfoldMenu();
            switch (vm._viewMode)
            {
                case ViewModes.Split:
                    BtnSetDual.Background = (Brush)(new BrushConverter().ConvertFrom(HEX_BLUE));
                    // In high contrast the blue is replaced by the system highlight brush.
                    if (SystemParameters.HighContrast == true)
                    {
                        BtnSetDual.Background = (Brush)(new BrushConverter().ConvertFrom(SystemColors.HighlightBrush.Color.ToString()));
                    }
                    break;
                case ViewModes.SplitFlipped:
                    BtnSetDualFlip.Background = (Brush)(new BrushConverter().ConvertFrom(HEX_BLUE));
                    if (SystemParameters.HighContrast == true)
                    {
                        BtnSetDualFlip.Background = (Brush)(new BrushConverter().ConvertFrom(SystemColors.HighlightBrush.Color.ToString()));
                    }
                    break;
                case ViewModes.Single:
                    BtnSetSingle.Background = (Brush)(new BrushConverter().ConvertFrom(HEX_BLUE));
                    if (SystemParameters.HighContrast == true)
                    {
                        BtnSetSingle.Background = (Brush)(new BrushConverter().ConvertFrom(SystemColors.HighlightBrush.Color.ToString()));
                    }
                    break;
                default:
                    break;
            }
        }

        //Handle Closing Event
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Clears the shared reference whichever instance is closing, so the next Loaded
            // handler finds nothing to close.
            if (onfoldMenu != null)
            {
                onfoldMenu = null;
            }
        }

        //Open Unified Mode Switch From Menu
        private void BtnSetDual_Click(object sender, RoutedEventArgs e)
        {
            // All three buttons are repainted first so the previous selection is cleared, then the
            // view-model command runs. The high-contrast step comes last and replaces only the
            // selected button's blue with HotTrackBrush; the others stay dark grey.
            BtnSetDual.Background = (Brush)(new BrushConverter().ConvertFrom(HEX_BLUE));
            BtnSetDualFlip.Background = (Brush)(new BrushConverter().ConvertFrom(HEX_DARKGREY));
            BtnSetSingle.Background = (Brush)(new BrushConverter().ConvertFrom(HEX_DARKGREY));
            if (DataContext is ViewModelOnfoldMenu Vm)
                Vm._splitScreenOptionClicked.Execute((object)null);

            if (SystemParameters.HighContrast == true)
            {
                BtnSetDual.Background = (Brush)(new BrushConverter().ConvertFrom(SystemColors.HotTrackBrush.Color.ToString()));
            }
        }

        //Open Flipped Unified Mode Switch From Menu
        private void BtnSetDualFlip_Click(object sender, RoutedEventArgs e)
        {
            // Same order as BtnSetDual_Click, with the flipped button selected.
            BtnSetDual.Background = (Brush)(new BrushConverter().ConvertFrom(HEX_DARKGREY));
            BtnSetDualFlip.Background = (Brush)(new BrushConverter().ConvertFrom(HEX_BLUE));
            BtnSetSingle.Background = (Brush)(new BrushConverter().ConvertFrom(HEX_DARKGREY));
            if (DataContext is ViewModelOnfoldMenu Vm)
                Vm._flippedSplitScreenOptionClicked.Execute((object)null);

            if (SystemParameters.HighContrast == true)
            {
                BtnSetDualFlip.Background = (Brush)(new BrushConverter().ConvertFrom(SystemColors.HotTrackBrush.Color.ToString()));
            }
        }

        //Open Single Mode Switch From Menu
        private void BtnSetSingle_Click(object sender, RoutedEventArgs e)
        {
            // Same order as BtnSetDual_Click, with the single-screen button selected.
            BtnSetDual.Background = (Brush)(new BrushConverter().ConvertFrom(HEX_DARKGREY));
            BtnSetDualFlip.Background = (Brush)(new BrushConverter().ConvertFrom(HEX_DARKGREY));
            BtnSetSingle.Background = (Brush)(new BrushConverter().ConvertFrom(HEX_BLUE));
            if (DataContext is ViewModelOnfoldMenu Vm)
                Vm._singleScreenOptionClicked.Execute((object)null);

            if (SystemParameters.HighContrast == true)
            {
                BtnSetSingle.Background = (Brush)(new BrushConverter().ConvertFrom(SystemColors.HotTrackBrush.Color.ToString()));
            }
        }

        //Handle Deactivated Event to Close
        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Close UI_OnfoldMenu window while it is not hovered
            if (!IsMouseOver)
            {
                // Losing focus while hovered keeps the menu open. A Close that throws is logged as
                // a warning and not rethrown.
                try
                {
                    Close();
                }
                catch
                {
                    LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.ONFOLDMENU_UI_CLOSING_FAILED, 0);
                }
            }
        }

        //Process Open Settings Menu UI
        public void ProcessSettingMenuOpen(object sender, RoutedEventArgs e)
        {
            try
            {
                // The settings window is created at the cursor on the application dispatcher. If
                // that throws, the error is logged and the window is created directly on the
                // current thread. In both cases this menu closes afterwards.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    var settingMenu = new UISettingsMenu(ViewUtility.GetScaledCursorCoordinate());
                    settingMenu.Show();
                }));
            }
            catch
            {
                LogCodess.LOG_ERROR(LogCodess.ERROR_CODE.MENUSETTING_UI_DISPATCH_FAILED, 0);
                var settingMenu = new UISettingsMenu(ViewUtility.GetScaledCursorCoordinate());
                settingMenu.Show();
            }

            Close();
        }

        //Handle Mouse Enter Event => Stop Timer
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            // Entering the window passes a null parameter to the view model's stop-timer command.
            object para = null;
            if (DataContext is ViewModelOnfoldMenu Vm)
                Vm._stopTimer.Execute(para);
        }

        //Handle KeyUp Event => Stop Timer
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Only focus-navigation keys (Tab and the four arrows) stop the timer; all other keys
            // are ignored.
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Left || e.Key == Key.Right)
            {
                object para = null;
                if (DataContext is ViewModelOnfoldMenu Vm)
                    Vm._stopTimer.Execute(para);
            }
        }
    }
}
