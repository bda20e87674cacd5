/*
 * Code-behind for the license window. It keeps a single open instance in a static field and
 * forwards load, OK and display-change events to the ViewModelEulaScreen found in its DataContext.
 * On load it closes any earlier instance, hands the view model its Close method and the terms
 * element, and repaints the controls in system colors when high contrast is on. The
 * display-settings handler is attached to a static event in the constructor and removed when the
 * window closes.
 */
using ModeSwitcher.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ModeSwitcher.View
{
    /// <summary>
    /// Interaction logic for UIEULA.xaml
    /// </summary>
    public partial class UIEULA : Window
    {
        /// <summary>
        /// Holds the single open window shared by all instances, or null when none is open.
        /// </summary>
        static UIEULA openWindow;

        public UIEULA()
        {
            InitializeComponent();
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            // A substring test on the UI culture name, so for example ar-SA or he-IL switches the
            // layout to right-to-left.
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.ToString().Contains("ar") || System.Threading.Thread.CurrentThread.CurrentUICulture.ToString().Contains("he"))
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            ViewModelEulaScreen viewEula = this.DataContext as ViewModelEulaScreen;
            if (viewEula != null)
            {
                viewEula._onDisplaySettingsChanged.Execute(this);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

             // Close the other window if it exists.
            if (openWindow != null)
            {
                openWindow.Close();
            }

            openWindow = this;
            Activate();

            ViewModelEulaScreen view = this.DataContext as ViewModelEulaScreen;
            if (view != null)
            {
                // CloseAction is assigned before _OnLoad runs, so the view model can close the
                // window from its load logic.
                view.CloseAction = Close;
                view._OnLoad.Execute(terms);
                //SET THEME OF WINDOW
                if (System.Windows.SystemParameters.HighContrast)
                {
                    // System colors are converted to brushes through their string form, so the
                    // scroll areas, text and button follow the high-contrast theme.
                    WindowScroll.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(System.Windows.SystemColors.WindowColor.ToString());
                    scrolleula.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(System.Windows.SystemColors.WindowColor.ToString());
                    terms.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(System.Windows.SystemColors.WindowTextBrush.Color.ToString());
                    OKButton.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(System.Windows.SystemColors.WindowColor.ToString());
                    OKButton.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(System.Windows.SystemColors.WindowTextBrush.Color.ToString());
                    OKButton.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom(System.Windows.SystemColors.ControlLightLightColor.ToString());

                }
            }
            
        }

        /// <summary>
        /// Close is passed as the command parameter; when the DataContext is not a
        /// ViewModelEulaScreen the click does nothing.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ViewModelEulaScreen)?._okButtonClicked.Execute(new Action(Close));
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (openWindow != null)
            {
                openWindow = null;
            }
            // SystemEvents is static and would keep this window referenced through the handler, so
            // it is detached on close.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
        }

        static UIEULA()
        {
        }
    }
}
