/*
 * Runs a hidden native window on its own background thread with a WinForms message loop, so system
 * notifications can reach a caller-supplied handler. StartMessagePump starts that thread and
 * blocks until RunMessagePump has created the window and registered for power-setting,
 * device-interface and session notifications. Every message the window receives goes to the
 * handler, whose return value decides whether default processing runs. StopMessagePump ends the
 * loop, releases the device registration, clears the power-setting list and unregisters session
 * notifications, and the finalizer calls it too.
 */
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    /// <summary>
    /// The handler receives the message ID, wParam narrowed to int, and lParam. Returning true lets
    /// the window's default processing run, and false skips it.
    /// </summary>
    delegate bool WindowsMesasgeHandlerDelegate(System.Int32 Msg, Int32 WParam, Int64 LParam);

    class WindowsMessageWatcher
    {
        /// <summary>
        /// Allows us to handle the windows messages. We need this because resolution
        /// change events are notified via WM_DISPLAYCHANGE message sent to current top-level window.
        /// </summary>
        private EventWaitHandle _messagePumpRunning = new EventWaitHandle(false, EventResetMode.AutoReset);
        /// <summary>
        /// Created on the pump thread inside RunMessagePump, because a window's messages are
        /// delivered to the thread that created it. It is null until then.
        /// </summary>
        private MessageHandlerWnd _messageHandlerWindow;
        /// <summary>
        /// Calling ExitThread on this context is what ends Application.Run in RunMessagePump.
        /// </summary>
        private ApplicationContext _messagePumpContext = new ApplicationContext();
        private WindowsMesasgeHandlerDelegate _WindowsMessageHandler = null;
        /// <summary>
        /// Holds one AutoRelease per power-setting registration, each built with a callback that
        /// unregisters its own handle.
        /// </summary>
        private System.Collections.Generic.List<AutoRelease> _powerSettingNotifications = new System.Collections.Generic.List<AutoRelease>();
        /// <summary>
        /// Holds the single device-notification handle, built with a callback that unregisters it
        /// through UnregisterDeviceNotification.
        /// </summary>
        private AutoRelease _registeredDeviceHandle = new AutoRelease(h =>
        {
            Win32.UnregisterDeviceNotification(h);
            return true;
        });

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventHandler"></param>
        public WindowsMessageWatcher(WindowsMesasgeHandlerDelegate eventHandler)
        {
            _WindowsMessageHandler = eventHandler;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~WindowsMessageWatcher()
        {
            // This runs on the finalizer thread, so the pump is stopped from outside its own
            // thread before the wait handle is disposed.
            StopMessagePump();
            _messagePumpRunning.Dispose();
        }

        /// <summary>
        /// Start new thread for manual Message Pump
        /// </summary>
        public void StartMessagePump()
        {
            Thread manualMessagePump = new Thread(RunMessagePump);
            manualMessagePump.Name = @"ManualMessagePump";
            // A background thread does not keep the process alive if the pump is never stopped.
            manualMessagePump.IsBackground = true;
            manualMessagePump.Start();

            // Wait until message pump is running before returning back.
            _messagePumpRunning.WaitOne();
        }

        /// <summary>
        /// Stop the open messagee pump. If not called messages will not be received.
        /// </summary>
        public void StopMessagePump()
        {
            try
            {
                // All steps share one try, so an exception in an earlier step skips the later ones
                // and is only logged.
                _messagePumpContext.ExitThread();
                _powerSettingNotifications.Clear();
                _registeredDeviceHandle.Release();
                if (null != _messageHandlerWindow)
                {
                    // The null check covers StopMessagePump being called before RunMessagePump has
                    // created the window.
                    Win32.WTSUnRegisterSessionNotification(_messageHandlerWindow.Handle);
                }
            }
            catch (Exception e)
            {
                Utilities.Services.Logging.Logger.Log(e, "Exception in StopMessagePump");
            }
        }

        /// <summary>
        /// Register power notification
        /// </summary>
        /// <param name="hRecipient"></param>
        /// <param name="Flags"></param>
        private void AddPowerNotification(IntPtr hRecipient, ref Guid PowerSettingGuid, int Flags)
        {
            AutoRelease powerNotification = new AutoRelease(h =>
            {
                Win32.UnregisterPowerSettingNotification(h);
                return true;
            });

            // The handle is stored whatever RegisterPowerSettingNotification returns, and the list
            // keeps it until StopMessagePump clears it.
            powerNotification.Handle = Win32.RegisterPowerSettingNotification(hRecipient, ref PowerSettingGuid, Flags);
            _powerSettingNotifications.Add(powerNotification);
        }

        /// <summary>
        /// For manual message pump
        /// </summary>
        private void RunMessagePump()
        {
            try
            {
                _messageHandlerWindow = new MessageHandlerWnd();
                _messageHandlerWindow.OnWindowsMessage += _WindowsMessageHandler;

                // AC/DC source and active power scheme changes are always registered, and monitor
                // power-on only when IsAOAC returns true.
                AddPowerNotification(_messageHandlerWindow.Handle, ref Win32.GUID_ACDC_POWER_SOURCE, 0);
                AddPowerNotification(_messageHandlerWindow.Handle, ref Win32.GUID_ACTIVE_POWERSCHEME, 0);
                if (Win32.IsAOAC())
                {
                    this.AddPowerNotification(_messageHandlerWindow.Handle, ref Win32.GUID_MONITOR_POWER_ON, 0);
                }
                RegisterDeviceNotificationWnd(_messageHandlerWindow.Handle, Win32.GUID_DEVCLASS_MOUSE);
                
                // A failed session registration is only logged, and the pump still starts.
                if (!Win32.WTSRegisterSessionNotification(_messageHandlerWindow.Handle, 1))
                {
                    Logger.Log(Logger.LogSeverity.Info, "RunMessagePump WTSRegisterSessionNotification return false");
                }

                // StartMessagePump is signalled only after every registration, so it returns with
                // them in place.
                _messagePumpRunning.Set();


                // Blocks this thread pumping messages until ExitThread is called on the context.
                Application.Run(_messagePumpContext);
            }
            catch (Exception e)
            {
                Logger.Log(e, "Exception in RunMessagePump");
                // The catch also sets the event, so StartMessagePump is not left waiting when
                // setup fails.
                _messagePumpRunning.Set();
            }
        }
        /// <summary>
        /// Register for HID notifications
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="guid"></param>
        private void RegisterDeviceNotificationWnd(IntPtr hwnd, System.Guid guid)
        {
            try
            {
                Win32.DEV_BROADCAST_DEVICEINTERFACE devIF = new Win32.DEV_BROADCAST_DEVICEINTERFACE();
                // dbcc_size must hold the marshaled size of the structure, computed here from the
                // managed definition.
                devIF.dbcc_size = System.Runtime.InteropServices.Marshal.SizeOf(devIF);
                devIF.dbcc_devicetype = Win32.DEVTYP_DEVICEINTERFACE; //Device information
                devIF.dbcc_classguid = guid;
               
                    IntPtr devIFBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(devIF));
                    System.Runtime.InteropServices.Marshal.StructureToPtr(devIF, devIFBuffer, true);

                // Filters for the device interface class given by guid, and the returned handle
                // replaces any earlier one in the shared AutoRelease.
                _registeredDeviceHandle.Handle = Win32.RegisterDeviceNotification(hwnd, devIFBuffer, Win32.DEVICE_NOTIFY_WINDOW_HANDLE);
                // The unmanaged copy is freed right after registration, and only the returned
                // handle is kept.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(devIFBuffer);
                
            }
            catch (Exception e)
            {
                Logger.Log(e, "Exception in RegisterDeviceNotificationWnd");
            }
        }

        #region Private Classes

        /// <summary>
        /// Simply create this window to allow us to subscribe to windows messages.
        /// </summary>
        internal class MessageHandlerWnd : NativeWindow
        {
            /// <summary>
            /// Constructor
            /// </summary>
            public MessageHandlerWnd()
            {
                // A default CreateParams has no visible style and no parent, giving a window that
                // exists only to receive messages.
                CreateParams cp = new CreateParams();
                this.CreateHandle(cp);
            }

            /// <summary>
            /// Destructor
            /// </summary>
            ~MessageHandlerWnd()
            {
                try
                {
                    // Exceptions from DestroyHandle during finalization are ignored.
                    this.DestroyHandle();
                }
                catch (Exception)
                {
                }
            }
            /// <summary>
            /// Handle the WNDPROC
            /// </summary>
            /// <param name="msg"></param>
            protected override void WndProc(ref Message msg)
            {
                // With no subscriber every message gets default handling; otherwise the handler's
                // result decides.
                if ((OnWindowsMessage == null)
                    || (OnWindowsMessage(msg.Msg, (int)msg.WParam, (long)msg.LParam)))
                {
                    base.WndProc(ref msg);
                }
            }

            /// <summary>
            /// Allow subscription to windows messages
            /// </summary>
            public event WindowsMesasgeHandlerDelegate OnWindowsMessage;
        }

        #endregion
    }
}
