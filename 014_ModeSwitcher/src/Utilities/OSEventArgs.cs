/*
 * The events the app reacts to and the arguments they carry: OS and window events (from
 * EventHandlerOS), sensor events (from HandleSensorThread) and the model's pause/resume requests.
 */
using System;

namespace ModeSwitcher.Utilities
{
    public enum WindowOSEvents
    {
        Application_MouseEvent,
        OS_DisplaySettingsChanged,
        OS_DisplaySettingsChanging,
        OS_EventsThreadShutdown,
        OS_PowerModeChanged,
        OS_SessionSwitch,
        OS_SessionEnd,
        OS_UserPreferenceChanged,
        OS_DisplayOff,
        OS_DisplayOn,
        Registry_TabletModeChanged,
        Window_Closed,
        Window_Restored,
        Window_FocusChanged,
        Window_Opened
    }

    /// <summary>
    /// The mouse messages the tray icon sends with its callback message.
    /// </summary>
    public enum WindowMessageEvents
    {
        WM_LBUTTONUP = 0x0202,
        WM_RBUTTONUP = 0x0205
    }

    public class WindowOSEventArgs : EventArgs
    {
        public WindowOSEventArgs(WindowOSEvents osEvent, IntPtr windowHandle, int osSubEvent = 0)
        {
            OSEvent = osEvent;
            WindowHandle = windowHandle;
            OSSubEvent = osSubEvent;
        }

        public WindowOSEvents OSEvent { get; }
        public IntPtr WindowHandle { get; }
        public int OSSubEvent { get; }
    }

    public class SensorEventArgs : EventArgs
    {
        public SensorEventArgs(SensorEvents sensorEvent, int eventValue = 0)
        {
            SensorEvent = sensorEvent;
            EventValue = eventValue;
        }

        public SensorEvents SensorEvent { get; }
        public int EventValue { get; }
    }

    public class ModelScreenModeEventArgs : EventArgs
    {
        public ModelScreenModeEventArgs(ModelScreenModeEvents threadProcessMode)
        {
            ThreadProcessMode = threadProcessMode;
        }

        public ModelScreenModeEvents ThreadProcessMode { get; }
    }
}
