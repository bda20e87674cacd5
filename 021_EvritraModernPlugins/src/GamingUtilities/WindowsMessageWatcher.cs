using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    delegate bool WindowsMessageHandler(int msg, int wparam, IntPtr lparam);

    /// <summary>
    /// A hidden window on its own thread that receives power, device and session messages and hands them to a callback.
    /// </summary>
    class WindowsMessageWatcher
    {
        private readonly EventWaitHandle _messagePumpRunning = new EventWaitHandle(false, EventResetMode.AutoReset);
        private readonly WindowsMessageHandler _handler;
        private readonly List<AutoRelease> _powerSettingNotifications = new List<AutoRelease>();
        private readonly AutoRelease _deviceNotification = new AutoRelease(h => Win32.UnregisterDeviceNotification(h));
        private MessageHandlerWnd _window;
        private Thread _pump;

        public WindowsMessageWatcher(WindowsMessageHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// Starts the message pump thread and returns once its window is registered (or could not be made).
        /// </summary>
        public void StartMessagePump()
        {
            _pump = new Thread(RunMessagePump) { Name = "ManualMessagePump", IsBackground = true };
            _pump.Start();
            _messagePumpRunning.WaitOne();
        }

        /// <summary>
        /// Ends the message pump thread; its window receives nothing more.
        /// </summary>
        public void StopMessagePump()
        {
            if (_pump != null && _pump.IsAlive)
            {
                _pump.Abort();
                _pump.Join(2000);
            }
        }

        private void RunMessagePump()
        {
            try
            {
                _window = new MessageHandlerWnd(_handler);
                AddPowerNotification(ref Win32.GUID_ACDC_POWER_SOURCE);
                AddPowerNotification(ref Win32.GUID_ACTIVE_POWERSCHEME);
                if (Win32.IsAOAC())
                {
                    AddPowerNotification(ref Win32.GUID_MONITOR_POWER_ON);
                }
                Win32.DEV_BROADCAST_DEVICEINTERFACE filter = new Win32.DEV_BROADCAST_DEVICEINTERFACE();
                filter.dbcc_size = Marshal.SizeOf(filter);
                filter.dbcc_devicetype = Win32.DEVTYP_DEVICEINTERFACE;
                filter.dbcc_classguid = Win32.GUID_DEVCLASS_MOUSE;
                IntPtr buffer = Marshal.AllocHGlobal(filter.dbcc_size);
                Marshal.StructureToPtr(filter, buffer, false);
                _deviceNotification.Handle = Win32.RegisterDeviceNotification(_window.Handle, buffer, Win32.DEVICE_NOTIFY_WINDOW_HANDLE);
                Marshal.FreeHGlobal(buffer);
                if (!Win32.WTSRegisterSessionNotification(_window.Handle, 1))
                {
                    Logger.Log(Logger.LogSeverity.Info, "RunMessagePump WTSRegisterSessionNotification return false");
                }
            }
            catch (Exception e)
            {
                Logger.Log(e, "Exception in RunMessagePump");
                _messagePumpRunning.Set();
                return;
            }
            _messagePumpRunning.Set();
            Application.Run();
        }

        private void AddPowerNotification(ref Guid powerSetting)
        {
            AutoRelease notification = new AutoRelease(h => Win32.UnregisterPowerSettingNotification(h));
            notification.Handle = Win32.RegisterPowerSettingNotification(_window.Handle, ref powerSetting, Win32.DEVICE_NOTIFY_WINDOW_HANDLE);
            _powerSettingNotifications.Add(notification);
        }

        private class MessageHandlerWnd : NativeWindow
        {
            private readonly WindowsMessageHandler _handler;

            public MessageHandlerWnd(WindowsMessageHandler handler)
            {
                _handler = handler;
                CreateHandle(new CreateParams { Caption = string.Empty });
            }

            protected override void WndProc(ref Message msg)
            {
                if (_handler == null || _handler(msg.Msg, (int)msg.WParam, msg.LParam))
                {
                    base.WndProc(ref msg);
                }
            }
        }
    }
}
