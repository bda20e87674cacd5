/*
 * Shows a message with a header image, description lines, a checkbox-and-privacy footer and option
 * buttons, all bound to an SLRecsViewModel built from the shared singletons. The constructor
 * subscribes to the image event before calling Initialize, so an image request raised during
 * Initialize is handled. On Loaded the footer margin is chosen and the footer is shown. The window
 * then gets a shell property, is sized and brought forward, and the first option button gets
 * focus. Closing reports a dismissal only when the view model's IsUICloseClicked flag is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Evritra.Messaging.Desktop.Agent.Services;
using Evritra.Messaging.Desktop.Ui.Services;
using Evritra.Messaging.Desktop.Ui.ViewModel;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;


namespace Evritra.Messaging.Desktop.Ui.View.Windows
{
    public partial class SLRecsWindow1
    {
        private readonly SLRecsViewModel _viewModel;
        public SLRecsWindow1()
        {
            InitializeComponent();
            Loaded += SLRecs1_Loaded;
            var messageManager = MessageManager.GetInstance();
            var machineInformationAgent = MachineInformationAgent.GetInstance();
            _viewModel = new SLRecsViewModel(messageManager, machineInformationAgent, this);
            DataContext = _viewModel;
            _viewModel.ShowImageHandle += _viewModel_showImageHandle;
            _viewModel.Initialize();
            ShowActivated = true;
            Topmost = true;
            FlowDirection = System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

        }
        private void SLRecs1_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                chkSLRecs.Width = chkSLRecs.DesiredSize.Width;
                // When Terms is taller than 25 units, the footer gets a margin of 10 at the top
                // and 10 at the bottom. Otherwise it gets 18 at the top and none below.
                if (Terms.ActualHeight > 25)
                {
                    grdFooter.Margin = new Thickness(20, 10, 0, 10);
                }
                else
                {
                    grdFooter.Margin = new Thickness(20, 18, 0, 0);
                }
                // The footer stays collapsed until its margin has been chosen here.
                grdFooter.Visibility = Visibility.Visible;
                if (_viewModel != null)
                {
                    // Sets the property with this key to "1" on the window through the shell
                    // property system, then lets the window height follow its content.
                    var property = new PropertyKey(new Guid("9F4C2855-9F79-4B39-A8D0-E1D42DE1D5F3"), 9);
                    WindowProperties.SetWindowProperty(this, property, "1");
                    SizeToContent = SizeToContent.Height;
                }
                ActivateWindow();
                // ContainerFromIndex returns null when there are no options or no container has
                // been generated yet. FindVisualChild then returns null, and focus is left alone.
                var button = FindVisualChild<Button>(optionsList.ItemContainerGenerator.ContainerFromIndex(0));
                if (button != null)
                {
                    FocusManager.SetFocusedElement(optionsList, button);
                    button.Focus();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to properly load window");
            }
        }

        /// <summary>
        /// Fills the 150-high LogoGrid with the image at PreviewImageURL. UniformToFill scales the
        /// image to cover the grid and crops any overflow.
        /// </summary>
        private void _viewModel_showImageHandle()
        {
            var logoImgBrush = new ImageBrush();
            logoImgBrush.Stretch = System.Windows.Media.Stretch.UniformToFill;
            var visual = new Image();
            visual.Source = new BitmapImage(new Uri(_viewModel.PreviewImageURL));
            logoImgBrush.ImageSource = visual.Source;
            LogoGrid.Background = logoImgBrush;
        }

        /// <summary>
        /// Searches depth-first in child order and returns the first descendant of type T. It
        /// returns null when none exists or depObj is null, and it never tests the starting element
        /// itself.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }
                    var childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }
            return default(T);
        }


        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_viewModel.IsUICloseClicked)
            {
                _viewModel.SendUIDismissedStatus();
            }
        }
        /// <summary>
        /// Will activate the window and make it visible to user
        /// </summary>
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
                Logger.Log(ex, "Unable to activate window");
            }

        }
    }
}
