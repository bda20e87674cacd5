/*
 * Uses the same SLRecsViewModel layout as the one-page window, without a header image, plus a
 * second list of page-two option buttons stacked vertically. The constructor calls Initialize
 * before subscribing to ButtonFocusHandle, so a focus request raised during Initialize is not
 * handled here. On Loaded the window gets its shell property, is sized and brought forward, and
 * then the footer is laid out. Focus goes to the first button of whichever list IsPageOne selects.
 * Later ButtonFocusHandle events move focus to the first page-two button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Evritra.Messaging.Desktop.Agent.Services;
using Evritra.Messaging.Desktop.Ui.Services;
using Evritra.Messaging.Desktop.Ui.ViewModel;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

namespace Evritra.Messaging.Desktop.Ui.View.Windows
{

    public partial class SLRecsTwoPageWindow
    {
        private readonly SLRecsViewModel _viewModel;
        public SLRecsTwoPageWindow()
        {
            InitializeComponent();
            Loaded += SLRecs1_Loaded;
            var messageManager = MessageManager.GetInstance();
            var machineInformationAgent = MachineInformationAgent.GetInstance();
            _viewModel = new SLRecsViewModel(messageManager, machineInformationAgent, this);
            DataContext = _viewModel;
            _viewModel.Initialize();
            ShowActivated = true;
            Topmost = true;
            FlowDirection = System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            _viewModel.ButtonFocusHandle += _viewModel_buttonFocusHandle;

        }

        /// <summary>
        /// Uses the same lookup as on load, for the page-two list. It does nothing while that list
        /// has no generated button.
        /// </summary>
        private void _viewModel_buttonFocusHandle()
        {
            var button = FindVisualChild<Button>(pageTwoOptionsList.ItemContainerGenerator.ContainerFromIndex(0));
            if (button != null)
            {
                FocusManager.SetFocusedElement(pageTwoOptionsList, button);
                button.Focus();
            }

        }
        private void SLRecs1_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike the one-page window, this property, the sizing and the activation all run
                // before the footer is measured and shown.
                var property = new PropertyKey(new Guid("9F4C2855-9F79-4B39-A8D0-E1D42DE1D5F3"), 9);
                WindowProperties.SetWindowProperty(this, property, "1");
                SizeToContent = SizeToContent.Height;
                ActivateWindow();
                chkSLRecs.Width = chkSLRecs.DesiredSize.Width;
                // Above 25 units of Terms height, the footer gets 10 at the top and 10 at the
                // bottom. Otherwise it gets 18 at the top and 0 at the bottom.
                if (Terms.ActualHeight > 25)
                {
                    grdFooter.Margin = new Thickness(20, 10, 0, 10);
                }
                else
                {
                    grdFooter.Margin = new Thickness(20, 18, 0, 0);
                }
                grdFooter.Visibility = Visibility.Visible;
                // IsPageOne picks which list receives the initial focus. For example, false
                // focuses the first page-two button instead of the first page-one option.
                if (_viewModel.IsPageOne)
                {
                    var button = FindVisualChild<Button>(optionsList.ItemContainerGenerator.ContainerFromIndex(0));
                    if (button != null)
                    {
                        FocusManager.SetFocusedElement(optionsList, button);
                        button.Focus();
                    }
                }
                else
                {
                    var button = FindVisualChild<Button>(pageTwoOptionsList.ItemContainerGenerator.ContainerFromIndex(0));
                    if (button != null)
                    {
                        FocusManager.SetFocusedElement(pageTwoOptionsList, button);
                        button.Focus();
                    }
                }

                
            }

            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to properly load window");
            }
        }

        /// <summary>
        /// Searches depth-first in preorder and returns the first T found under depObj in child
        /// order, or null. depObj itself is not checked.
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

        /// <summary>
        /// Will activate the window and make it visible to user
        /// </summary>
        private void ActivateWindow()
        {
            try
            {
                WindowState = WindowState.Normal;
                Activate();
                // Clearing Topmost after Activate brings the window forward once without pinning
                // it above other windows.
                Topmost = false;
                Show();
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to activate the window");
            }

        }



        /// <summary>
        /// A dismissal is reported only when IsUICloseClicked is set. Any other close sends
        /// nothing.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_viewModel.IsUICloseClicked)
            {
                _viewModel.SendUIDismissedStatus();
            }
        }

    }
}
