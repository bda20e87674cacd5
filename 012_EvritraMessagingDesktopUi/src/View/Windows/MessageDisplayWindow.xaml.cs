/*
 * Shows one message. The constructor builds a MessageDisplayViewModel from the shared message and
 * machine-information singletons, binds it, and passes itself so the view model can close the
 * window. On Loaded the window is brought forward, then the view model loads the next message
 * asynchronously. The expander's events copy its open state into the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Evritra.Messaging.Desktop.Agent.Services;
using Evritra.Messaging.Desktop.Ui.Services;
using Evritra.Messaging.Desktop.Ui.ViewModel;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Messaging.Desktop.Ui.View.Windows
{
    /// <summary>
    /// Interaction logic for MessageDisplayWindow.xaml
    /// </summary>
    public partial class MessageDisplayWindow
    {
        private readonly MessageDisplayViewModel _viewModel;

        public MessageDisplayWindow()
        {
            InitializeComponent();
            Loaded += MessageDisplayWindow_Loaded;
            var messageManager = MessageManager.GetInstance();
            var machineInformationAgent = MachineInformationAgent.GetInstance();
            _viewModel = new MessageDisplayViewModel(messageManager, machineInformationAgent, this);
            DataContext = _viewModel;
            // Topmost starts true and ActivateWindow clears it, so the window opens in front once
            // without staying above other windows.
            ShowActivated = true;
            Topmost = true;
            // The layout is mirrored when the current UI culture reads right to left.
            FlowDirection = System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        /// <summary>
        /// This is async void, so exceptions from InitializeAsync are caught only because it is
        /// awaited inside this try.
        /// </summary>
        private async void MessageDisplayWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ActivateWindow();
                if (_viewModel != null) await _viewModel.InitializeAsync();
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to properly load window");
            }
        }
        private void ActivateWindow()
        {
            try
            {
                WindowState = WindowState.Normal;
                Activate();
                Topmost = false;
                Show();
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to normalize the window and stop taskbar from flashing");
            }
        }

        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            _viewModel.IsExpanderContentVisible = true;
        }

        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            _viewModel.IsExpanderContentVisible = false;
        }
    }
}
