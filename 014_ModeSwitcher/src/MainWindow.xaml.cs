namespace ModeSwitcher
{
    #region Namespaces
    using ModeSwitcher.Model;
    using ModeSwitcher.Utilities;
    using ModeSwitcher.View;
    using ModeSwitcher.ViewModel;
    using Microsoft.Win32;
    using System;
    using System.Management;
    using System.Windows;
    using System.Windows.Interop;
    #endregion

    #region MainWindow class
    /// <summary>
    /// Interaction logic for MainWindow.
    /// </summary>
    public partial class MainWindow : Window, IDisposable
    {
        #region private members
        private static ModelScreenMode _screenModeModel;
        private static EventHandlerOS _osHandler;
        private static HandleSensorThread _sensorHandler;
        #endregion
        public MainWindow()
        {
          
            InitializeComponent();
            DeviceEmbeddedDisplay.GetUpdates();

            //Initialize the registry and database singletons first.
            InitSingletonClasses();

          //If the last known state was docked, restore the auto rotation setting.
          if(DockingStates.Docked == DatabaseDeviceStatus.Instance.ScreenViewModeDockStatus)
            {
                OSRegistry.RevertAutoRotation();
            }

            // Create Objects during Model and ViewModel Initialization 
            EventHandlerOS.EventRedirectToMainWindowModel += new EventHandler(OnNotifyApplicationEvents);  //Register for Event Triggered by EventHandlwerOS on Orientation and Tablet events
            HandleSensorThread.SensorEventHandler += new EventHandler(OnNotifySensorEvents);  //Register for Events Triggered by Sensor for Docking/Undocking
            _screenModeModel = new ModelScreenMode();
            _osHandler = new EventHandlerOS();
            _sensorHandler = new HandleSensorThread();

            // Register for events from Model 
            _screenModeModel.ModelScreenModeEvent += new EventHandler(OnNotifyModelScreenModeEvents); //Register for events from ModelScreenMode
        }       

        #region private method
        private void InitSingletonClasses()
        {
            Registry.CurrentUser.CreateSubKey("SOFTWARE\\Evritra\\ModeSwitcher");

            _ = ModeSwitcherRegistry.Instance;
            _ = DatabaseDeviceStatus.Instance;
            _ = DatabaseSettings.Instance;
            _ = DatabaseDisplayModeView.Instance;
            _ = DatabaseExternalAppDetails.Instance;
            _ = ModeSwitcherSysTrayIcon.Instance;
        }
        #endregion
        #region event methods
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ModelUtility.SetLarkScreenSize(false);
            
            // initialize listening to system events
            _osHandler.RegisterApplicationEvents(this.Handle);

            ModeSwitcherSysTrayIcon.Instance.SystemTrayIcon = new UISystemTrayIcon(this.Handle);
            ModeSwitcherSysTrayIcon.Instance.SystemTrayIcon.DeleteNotifyIcon();
            //If the mode switcher gets desctroyed and new once is created hence we need to refresh the sysn=tray icon Here.
            ModeSwitcherSysTrayIcon.Instance.SystemTrayIcon.RefreshSystrayNotifyIcon();
            ModeSwitcherSysTrayIcon.Instance.SystemTrayIcon.InstallNotifyIcon();
            ModeSwitcherSysTrayIcon.Instance.SystemTrayIcon.UpdateNotifyIcon();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            //This is the place when exiting through Exit Applcation.
            ModeSwitcherSysTrayIcon.Instance.SystemTrayIcon.RefreshSystrayNotifyIcon();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _osHandler.UnregisterEvents();

            //Stop sensor threads
            _sensorHandler.StopSensorThreads();

            _osHandler = null;
            _sensorHandler = null;

            DeviceEmbeddedDisplay.SetScreenToUndockDisplay();

            ModeSwitcherSysTrayIcon.Instance.SystemTrayIcon.RefreshSystrayNotifyIcon();
        }

        public static void OnNotifyApplicationEvents(object sender, EventArgs e)
        {
            WindowOSEventArgs ee = (WindowOSEventArgs)e;
            //Recreate the model if it has been released
            if (_screenModeModel == null)
            {
                _screenModeModel = new ModelScreenMode();
                _screenModeModel.ModelScreenModeEvent += new EventHandler(OnNotifyModelScreenModeEvents);
            }

            _screenModeModel.SetEventArgs(ee);
            //Do not judge whether tThread process pause at here. the app need to receive all event and trace. When stop, the Model will return status 0. hence the View will stop update.
            _screenModeModel.ProcessOSEvents();
        }

        public static void OnNotifySensorEvents(object sender, EventArgs e)
        {
            SensorEventArgs ee = (SensorEventArgs)e;
            //Recreate the model if it has been released
            if (_screenModeModel == null)
            {
                _screenModeModel = new ModelScreenMode();
            }
            _screenModeModel.SetEventArgs(ee);
            _screenModeModel.ProcessSensorEvents();
        }

        public static void OnNotifyModelScreenModeEvents(object sender, EventArgs e)
        {

            if (!(e is ModelScreenModeEventArgs ee))
                return;

            switch (ee.ThreadProcessMode)
            {
                case ModelScreenModeEvents.Suspend:
                    {
                        _sensorHandler?.StopSensorThreads();
                        break;
                    }
                case ModelScreenModeEvents.Resume:
                    {
                        _sensorHandler?.StartSensorThreads();
                        break;
                    }
            }
        }

        public static void TabletModeChanged(object sender, EventArrivedEventArgs e)
        {
            OnNotifyApplicationEvents(null, new WindowOSEventArgs(WindowOSEvents.Registry_TabletModeChanged, IntPtr.Zero));
        }
        #endregion
        #region dispose
        public void Dispose()
        {
            _ = _screenModeModel;
            _ = _osHandler;
            _ = _sensorHandler;
        }
        #endregion

        public IntPtr Handle => new WindowInteropHelper(this).Handle;
    }
    #endregion
}
