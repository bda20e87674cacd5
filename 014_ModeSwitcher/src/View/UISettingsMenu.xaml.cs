/*
 * Shows a settings popup with three radio options, and the view model in DataContext records the
 * choice. Like UIOnfoldMenu, the window closes any open instance of itself and the open
 * UIOnfoldMenu when it loads, then registers itself in the static settingMenu field, which
 * Window_Closing clears. The constructor that takes a point adjusts the option fonts by UI
 * culture. The option text depends on whether the OS is Windows 11, and colours switch to system
 * colours in high contrast. The window closes whenever it loses focus.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using ModeSwitcher.Properties;
using ModeSwitcher.Utilities;
using ModeSwitcher.ViewModel;

namespace ModeSwitcher.View
{
    /// <summary>
    /// Interaction logic for UI_SettingsMenu.xaml
    /// </summary>
    public partial class UISettingsMenu
    {
        /// <summary>
        /// Holds the currently open settings window; UIOnfoldMenu reads it to close this window
        /// when it opens.
        /// </summary>
        internal static UISettingsMenu settingMenu;
        /// <summary>
        /// The getter reads UIOnfoldMenu.onfoldMenu live on each access.
        /// </summary>
        private static UIOnfoldMenu onFoldMenu => UIOnfoldMenu.onfoldMenu;

        //Open UI_SettingsMenu window directly
        public UISettingsMenu()
        {
            InitializeComponent();
            System.Drawing.Rectangle area = ViewUtility.GetScaledDeviceScreenWorkingArea();
            const long Padding = 10;
            // The bottom-right placement uses the same math as UIOnfoldMenu: 2×Padding from the
            // right edge and Padding from the bottom of the working area.
            Left = Convert.ToInt32(area.X + area.Width - (this.Width + Padding * 2));
            Top = Convert.ToInt32(area.Y + area.Height - (this.Height + Padding));

            // Unlike UIOnfoldMenu, the window keeps its right-side position for right-to-left
            // cultures and only the flow is mirrored. This constructor does not call SetFontSize.
            if (Thread.CurrentThread.CurrentUICulture.ToString().Contains("ar") || Thread.CurrentThread.CurrentUICulture.ToString().Contains("he"))
            {
                FlowDirection = FlowDirection.RightToLeft;
            }
        }

        //Open UI_SettingsMenu window when button clicked
        public UISettingsMenu(Point coordinates)
        {
            InitializeComponent();
            // Only this constructor adjusts font sizes, and it does so before the window is
            // positioned.
            SetFontSize();
            ViewUtility.SetUIWindowAreaOnIconClicked(this, coordinates);

            if (Thread.CurrentThread.CurrentUICulture.ToString().Contains("ar") || Thread.CurrentThread.CurrentUICulture.ToString().Contains("he"))
            {
                FlowDirection = FlowDirection.RightToLeft;
                // The window is mirrored, but RBAskText keeps left-to-right flow and is aligned
                // right.
                RBAskText.TextAlignment = TextAlignment.Right;
                RBAskText.FlowDirection = FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// Setting Radio option font size.
        /// </summary>
        private void SetFontSize()
        {
            // The switch cases use guards that test substrings, and the first match wins. Example:
            // "pt-BR" fails the "cs", "fr"/"sr" and "el" tests, then matches "pt" and sets 16. A
            // culture matching no case keeps the XAML sizes.
            string language = Thread.CurrentThread.CurrentUICulture.ToString();

            switch (language)
            {
                //Ceck if the option text is too long for that language.
                case string a when a.Contains("cs"):
                    // For this case only RBAskText is resized.
                    RBAskText.FontSize = 19;
                    break;
                case string b when b.Contains("fr") || b.Contains("sr"):
                    RBAskText.FontSize = 18;
                    RBAutoText.FontSize = 18;
                    RBManualText.FontSize = 18;
                    break;
                case string c when c.Contains("el"):
                    // This is the only case that also changes the font family, for all three
                    // option texts.
                    RBManualText.FontFamily = new FontFamily("Segoe UI");
                    RBAutoText.FontFamily = new FontFamily("Segoe UI");
                    RBAskText.FontFamily = new FontFamily("Segoe UI");
                    RBManualText.FontSize = 14;
                    RBAutoText.FontSize = 14;
                    RBAskText.FontSize = 14;
                    break;
                case string d when d.Contains("hu") || d.Contains("pt") || d.Contains("ro") || d.Contains("sk") || d.Contains("es"):
                    RBAskText.FontSize = 16;
                    RBAutoText.FontSize = 16;
                    RBManualText.FontSize = 16;
                    break;
                case string it when it.Contains("it"):
                    RBManualText.FontSize = 16;
                    RBAutoText.FontSize = 16;
                    RBAskText.FontSize = 16;
                    break;
                case string ru when ru.Contains("ru") || ru.Contains("uk"):
                    RBManualText.FontSize = 12;
                    RBAutoText.FontSize = 12;
                    RBAskText.FontSize = 12;
                    break;
                case string slo when slo.Contains("sl"):
                    // Outside Windows 11 this case changes nothing.
                    if (OSRegistry.IsOSWindows11())
                    {
                        RBManualText.FontSize = 18;
                        RBAutoText.FontSize = 18;
                        RBAskText.FontSize = 18;
                    }
                    break;
                case string trk when trk.Contains("tr"):
                    // Windows 11 gets 16 and other systems get 18.
                    if (OSRegistry.IsOSWindows11())
                    {
                        RBManualText.FontSize = 16;
                        RBAutoText.FontSize = 16;
                        RBAskText.FontSize = 16;
                    }
                    else
                    {
                        RBManualText.FontSize = 18;
                        RBAutoText.FontSize = 18;
                        RBAskText.FontSize = 18;
                    }
                    break;
                case string arb when arb.Contains("ar"):
                    // Outside Windows 11 the sizes stay as set in XAML.
                    if (OSRegistry.IsOSWindows11())
                    {
                        RBManualText.FontSize = 16;
                        RBAutoText.FontSize = 16;
                        RBAskText.FontSize = 16;
                    }
                    break;

            }
        }

        //Handle Loaded Event
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //Keep Only One UI Window Instance
            if (settingMenu != null)
            {
                // Closing the old window runs its Window_Closing, which nulls settingMenu, so this
                // window registers itself only after both Close calls.
                settingMenu.Close();
            }

            if (onFoldMenu != null)
            {
                onFoldMenu.Close();
            }


            settingMenu = this;
            Activate();
            // The hover handlers, selection, high-contrast colours and option texts are all
            // applied only when DataContext is a ViewModelSettingsMenu.
            if (DataContext is ViewModelSettingsMenu Vm)
            {
                //Handler For Closing
                Vm._onLoad.Execute(new Action(Close));

                //Add Hyperlink Hover Handlers
                Feedback.MouseEnter += Feedback_Hover;
                Feedback.MouseLeave += Feedback_Leave;

                //Menu settings Selection Info
                GetSelectedSetting();

                //Menu Settings Color for High Contrast User
                if (SystemParameters.HighContrast == true)
                {
                    // The two gradient stops and the text brushes are replaced with system
                    // colours.
                    TitleBox.Background = (Brush)(new BrushConverter().ConvertFrom(SystemColors.ActiveCaptionColor.ToString()));
                    Grad1.Color = SystemColors.WindowColor;
                    Grad2.Color = SystemColors.HighlightColor;
                    MSTitle.Foreground = (Brush)(new BrushConverter().ConvertFrom(SystemColors.ActiveCaptionTextColor.ToString()));
                    Feedback.Foreground = (Brush)(new BrushConverter().ConvertFrom(SystemColors.HotTrackBrush.Color.ToString()));
                    Terms.Foreground = (Brush)(new BrushConverter().ConvertFrom(SystemColors.HotTrackBrush.Color.ToString()));
                    RBManualText.Foreground = (Brush)(new BrushConverter().ConvertFrom(SystemColors.WindowTextBrush.Color.ToString()));
                    RBAskText.Foreground = (Brush)(new BrushConverter().ConvertFrom(SystemColors.WindowTextBrush.Color.ToString()));
                    RBAutoText.Foreground = (Brush)(new BrushConverter().ConvertFrom(SystemColors.WindowTextBrush.Color.ToString()));
                }

                //Setting text for Widnows 11
                if (OSRegistry.IsOSWindows11())
                {
                    // The option labels come from resources chosen by the OS check and replace the
                    // XAML text.
                    RBManualText.Text = Properties.Resources.MENU_NEVER_ASK_WIN_11;
                    RBAskText.Text = Properties.Resources.MENU_ALWAYS_ASK_WIN_11;
                }
                else
                {
                    RBManualText.Text = Properties.Resources.MENU_NEVER_ASK_WIN_10;
                    RBAskText.Text = Properties.Resources.MENU_ALWAYS_ASK_WIN_10;
                }
            }

        }

        //Handle Closing Event
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Clears the shared reference whichever instance is closing.
            if (settingMenu != null)
            {
                settingMenu = null;
            }
        }

        //Change Subscription to Never Ask
        private void RBManual_Click(object sender, RoutedEventArgs e)
        {
            // The clicked radio button is unchecked and its opacity set to 1, and the selection is
            // shown through Background: the clicked option gets "#FFFFFFFF" and the other two get
            // "#FF04192C". The view-model command runs after that. There is no high-contrast
            // override here, unlike in GetSelectedSetting.
            RBManual.IsChecked = false;
            RBManual.Opacity = 1; //fix blue circle background
            RBManual.Background = (Brush)(new BrushConverter().ConvertFrom("#FFFFFFFF"));
            RBAuto.Background = (Brush)(new BrushConverter().ConvertFrom("#FF04192C"));
            RBAsk.Background = (Brush)(new BrushConverter().ConvertFrom("#FF04192C"));
            if (DataContext is ViewModelSettingsMenu Vm)
                Vm._neverAskOptionClicked.Execute((object)null);
        }

        //Change Subscription to Always Auto
        private void RBAuto_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as RBManual_Click, with the auto option selected.
            RBAuto.IsChecked = false;
            RBAuto.Opacity = 1; //fix blue circle background
            RBManual.Background = (Brush)(new BrushConverter().ConvertFrom("#FF04192C"));
            RBAuto.Background = (Brush)(new BrushConverter().ConvertFrom("#FFFFFFFF"));
            RBAsk.Background = (Brush)(new BrushConverter().ConvertFrom("#FF04192C"));
            if (DataContext is ViewModelSettingsMenu Vm)
                Vm._alwaysChangeOptionClicked.Execute((object)null);
        }

        //Change Subscription to Always Ask
        private void RBAsk_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as RBManual_Click, with the ask option selected.
            RBAsk.IsChecked = false;
            RBAsk.Opacity = 1; //fix blue circle background
            RBManual.Background = (Brush)(new BrushConverter().ConvertFrom("#FF04192C"));
            RBAuto.Background = (Brush)(new BrushConverter().ConvertFrom("#FF04192C"));
            RBAsk.Background = (Brush)(new BrushConverter().ConvertFrom("#FFFFFFFF"));
            if (DataContext is ViewModelSettingsMenu Vm)
                Vm._alwaysAskOptionClicked.Execute((object)null);
        }

        //Handle Deactivated Event to Close
        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Unlike UIOnfoldMenu, this window closes on any loss of focus with no hover check. A
            // Close that throws is logged as an error.
            try
            {
                Close();
            }
            catch
            {
                LogCodess.LOG_ERROR(LogCodess.ERROR_CODE.MENUSETTING_UI_CLOSING_FAILED, 0);
            }
        }

        //Hyperlink Hover Event => Add Underline
        private void Feedback_Hover(object sender, RoutedEventArgs e)
        {
            Feedback.TextDecorations = TextDecorations.Underline;
        }

        //Hyperlink Hover Event => Remove Underline
        private void Feedback_Leave(object sender, RoutedEventArgs e)
        {
            // Setting null removes the underline that Feedback_Hover added.
            Feedback.TextDecorations = null;
        }

        //Get Settings Information From Registry Current User
        private void GetSelectedSetting()
        {
            // A new view model instance reads the stored setting. The matching radio button is
            // checked and given the selected background; an unmatched value leaves every option
            // unchecked by this method.
            var vm = new ViewModelSettingsMenu();
            switch (vm._menuSetting)
            {
                case MenuSettings.NeverAsk:
                    RBManual.IsChecked = true;
                    RBManual.Background = (Brush)(new BrushConverter().ConvertFrom("#FFFFFFFF"));
                    // In high contrast the selected background becomes the system highlight brush.
                    if (SystemParameters.HighContrast == true)
                    {
                        RBManual.Background = (Brush)(new BrushConverter().ConvertFrom(SystemColors.HighlightBrush.Color.ToString()));
                    }
                    break;
                case MenuSettings.AlwaysChange:
                    RBAuto.IsChecked = true;
                    RBAuto.Background = (Brush)(new BrushConverter().ConvertFrom("#FFFFFFFF"));
                    if (SystemParameters.HighContrast == true)
                    {
                        RBAuto.Background = (Brush)(new BrushConverter().ConvertFrom(SystemColors.HighlightBrush.Color.ToString()));
                    }
                    break;
                case MenuSettings.AlwaysAsk:
                    RBAsk.IsChecked = true;
                    RBAsk.Background = (Brush)(new BrushConverter().ConvertFrom("#FFFFFFFF"));
                    if (SystemParameters.HighContrast == true)
                    {
                        RBAsk.Background = (Brush)(new BrushConverter().ConvertFrom(SystemColors.HighlightBrush.Color.ToString()));
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
