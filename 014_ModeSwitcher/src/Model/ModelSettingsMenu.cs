/*
 * Backs the settings menu. Each menu-setting option writes its choice to the registry through
 * DatabaseSettings and closes the menu half a second later, while the EULA and feedback options
 * act and close at once. ProcessOnLoad must be called first to store the close callback that all
 * of these use.
 */
using ModeSwitcher.Utilities;
using ModeSwitcher.View;
using System;
using System.Windows.Navigation;

namespace ModeSwitcher.Model
{
    class ModelSettingsMenu
    {
        /// <summary>
        /// This field is static, so every instance shares the one DatabaseSettings singleton.
        /// </summary>
        private static DatabaseSettings _databaseSettings = DatabaseSettings.Instance;
        private System.Action closeAction; // Action to perform when closing
        private System.Windows.Forms.Timer timer;

        public void ProcessAlwaysAskOptionClicked()
        {
            _databaseSettings.SelectedMenuSettings = MenuSettings.AlwaysAsk;
            StartCloseTimer();
        }

        public void ProcessAlwaysChangeOptionClicked()
        {
            _databaseSettings.SelectedMenuSettings = MenuSettings.AlwaysChange;
            StartCloseTimer();
        }
        public void ProcesNeverAskOptionClicked()
        {
            _databaseSettings.SelectedMenuSettings = MenuSettings.NeverAsk; 
            StartCloseTimer();
        }

        public void ProcessOpenEULAClicked()
        {
            // The EULA window is shown without waiting for it, then the menu closes straight away.
            UIEULA eULA = new UIEULA();
            eULA.Show();          
            this.closeAction.Invoke();
        }

        public MenuSettings GetCurrentSelectedButton()
        {
            return _databaseSettings.SelectedMenuSettings;
        }

        public void ProcessOnClose()
        {           
        }
        public void ProcessOnLoad(Action action)
        {
            this.closeAction = action;
        }

        private void StartCloseTimer()
        {
            // Disposing any earlier timer restarts the delay on repeated clicks, so the menu
            // closes once, 500 ms after the last choice.
            this.timer?.Dispose();
            this.timer = new System.Windows.Forms.Timer();
            this.timer.Interval = 500;
            this.timer.Tick += new EventHandler(TimerTick);
            this.timer.Start();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            this.timer.Stop();
            this.timer.Tick -= new EventHandler(TimerTick);
            this.closeAction.Invoke();
        }

        public void ProcessFeedbackClicked()
        {
            var msg = new RequestNavigateEventArgs(new Uri("https://feedback.example/mode-switcher"), null);
            // Starts a process for the link's absolute address, then closes the menu.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(msg.Uri.AbsoluteUri));
            this.closeAction.Invoke();
        }
    }
}
