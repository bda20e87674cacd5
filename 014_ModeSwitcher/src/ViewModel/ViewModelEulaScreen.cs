/*
 * Backs the EULA window: exposes commands the view binds to, mostly handled by ModelEULA, plus its
 * own load and display-change handlers. On load it records the raw screen rectangle and fills the
 * text block with the EULA resource. When display settings change, it compares the new raw
 * rectangle with the recorded one and, if it differs, either opens a new EULA window when the
 * scaled screen is narrower than the current window, or centres the current window on the scaled
 * screen.
 */
using ModeSwitcher.Commands;
using ModeSwitcher.Model;
using ModeSwitcher.Utilities;
using ModeSwitcher.View;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace ModeSwitcher.ViewModel
{
    internal class ViewModelEulaScreen : INotifyPropertyChanged
    {
        private Action _closeAction = null;
        private ModelEULA _eulaModel = null;

        public event PropertyChangedEventHandler PropertyChanged;

        public UIICommand _OnClose
        {
            get;
            private set;
        }

        public UIICommand _okButtonClicked
        {
            get;
            private set;
        }

        public UIICommand _OnLoad
        {
            get;
            private set;
        }

        public UIICommand _closeButtonClicked
        {
            get;
            private set;
        }

        public UIICommand _onDisplaySettingsChanged
        {
            get;
            private set;
        }

        /// <summary>
        /// Setting it raises PropertyChanged so a view bound to CloseAction sees the new delegate.
        /// </summary>
        public Action CloseAction
        {
            get
            {
                return _closeAction;
            }

            set
            {
                _closeAction = value;
                RaisePropertyChanged("CloseAction");
            }
        }

        public ViewModelEulaScreen()
        {
            _eulaModel = new ModelEULA();
            _OnClose = new UIICommand(_eulaModel.ProcessOnClose);
            _okButtonClicked = new UIICommand(_eulaModel.ProcessOKButtonClicked);
            _OnLoad = new UIICommand(ProcessOnLoad);
            _closeButtonClicked = new UIICommand(_eulaModel.ProcessCloseButtonClicked);
            _onDisplaySettingsChanged = new UIICommand(ProcessDisplaySettingsChanged);
        }

        /// <summary>
        /// Raw screen rectangle from the last load or display change; ProcessDisplaySettingsChanged
        /// does nothing while it stays the same.
        /// </summary>
        private Rectangle _deviceScreen;

        private void ProcessOnLoad(TextBlock textControl)
        {
            _deviceScreen = ViewUtility.GetRawDeviceFullScreenArea();
            textControl.Text = Properties.Resources.EULA;
        }

        private void ProcessDisplaySettingsChanged(Window eulaWindow)
        {
            Rectangle rect = ViewUtility.GetRawDeviceFullScreenArea();

            // Repeated notifications with an unchanged screen are ignored before any scaling or
            // resizing.
            if (_deviceScreen == rect) { return; }
            _deviceScreen = rect;

            var newRect = ViewUtility.ApplyScaleFactor(rect);

            // When the scaled screen is narrower than the window, a new UIEULA window is shown and
            // this window is not repositioned.
            if (newRect.Width < eulaWindow.Width)
            {
                UIEULA eulaSize = new UIEULA();
                eulaSize.Show();
                return;
            }

            // Top and Left are computed from the scaled screen size; for example a 1280x800 screen
            // and a 600x400 window give Top 200 and Left 340.
            eulaWindow.SizeToContent = SizeToContent.WidthAndHeight;
            eulaWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            eulaWindow.Top = (newRect.Height - eulaWindow.Height) / 2;
            eulaWindow.Left = (newRect.Width - eulaWindow.Width) / 2;
        }

        /// <summary>
        /// Setters pass their names explicitly; the CallerMemberName default applies only to calls
        /// made without an argument.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
