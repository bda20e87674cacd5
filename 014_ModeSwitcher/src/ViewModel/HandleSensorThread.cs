/*
 * Runs the native sensor listeners on background threads and republishes their callbacks as one
 * static SensorEventHandler event. Constructing the class starts a main thread. That thread
 * registers a dock-state callback, then starts separate orientation, mode and dock threads, each
 * making a native registration call with a delegate held in a Win32 static field. Each worker
 * thread field has its own lock, shared by its start method and StopSensorThreads. Callbacks
 * become SensorEventArgs carrying the event kind and an integer value, and every dock interrupt
 * also starts a fresh dock thread.
 */
using System;
using System.Threading;
using ModeSwitcher.Utilities;
using static ModeSwitcher.Utilities.Win32;
using ModeSwitcher;

namespace ModeSwitcher.ViewModel
{
    public class HandleSensorThread
    {
        /// <summary>
        /// Static, so every instance raises the same event and subscribers need no reference to an
        /// instance; handlers are always called with a null sender.
        /// </summary>
        public static event EventHandler SensorEventHandler;

        private static object _objSyncOrientation = new object();
        private static object _objSyncMode = new object();
        private static object _objSyncDock = new object();

        private object _objMainLock = new object();
        /// <summary>
        /// Starts as true so the first StartSensorThreads call builds the main thread;
        /// StopSensorThreads sets it back so a later start can rebuild everything.
        /// </summary>
        private bool _isSuspended = true;

        private Thread _mainThread;
        private Thread _orientationThread;
        private Thread _modeThread;
        private Thread _dockThread;

        public HandleSensorThread()
        {
            StartSensorThreads();
        }

        /// <summary>
        /// The finalizer runs the same teardown as an explicit StopSensorThreads call.
        /// </summary>
        ~HandleSensorThread()
        {
            StopSensorThreads();
        }

        public void StopSensorThreads()
        {
            // Native registrations are removed before any thread is aborted, and the flag is reset
            // first so a following StartSensorThreads is not skipped.
            _isSuspended = true;
            NativeMethods.UnregisterEventHandler();
            NativeMethods.StopDockDeviceCallback();

            lock (_objMainLock)
            {
                _mainThread.Abort();
            }

            // Each abort happens under the lock its start method holds, so a concurrent start
            // cannot swap the thread field while it is being aborted.
            lock (_objSyncOrientation)
            {
                _orientationThread?.Abort();
            }

            lock (_objSyncMode)
            {
                _modeThread?.Abort();
            }

            lock (_objSyncDock)
            {
                _dockThread?.Abort();
            }
        }

        public void StartSensorThreads()
        {
            // When already running, no second main thread is created; the call only leaves the
            // flag false.
            if (_isSuspended)
            {
                lock (_objMainLock)
                {
                    _mainThread = new Thread(
                        () =>
                        {
                            // Storing the delegate in a static field keeps it reachable for as
                            // long as native code may call back through it.
                            Win32.dockStateDelegate = new Win32.DockStateDelegate(CallbackGetDockChanged);
                            NativeMethods.DeviceDockState(Win32.dockStateDelegate);
                            // The dock-state callback is registered before the three listener
                            // threads start, all on the main thread rather than the caller's.
                            StartOrientationThread();
                            StartModeThread();
                            StartDockThread();
                        });
                    _mainThread.Start();
                }
            }

            _isSuspended = false;
        }

        private void StartOrientationThread()
        {
            lock (_objSyncOrientation)
            {
                // Only exceptions thrown while creating or starting the thread land in this catch;
                // an exception inside the lambda happens on the new thread and is not caught here.
                // Failures are logged with a code and not rethrown.
                try
                {
                    // Any earlier orientation thread still running is aborted before the field is
                    // replaced, so at most one is tracked.
                    if ((_orientationThread != null) && (_orientationThread.IsAlive))
                    {
                        _orientationThread.Abort();
                    }

                    Win32.orientationDelegate = new Win32.OrientationDelegate(CallbackOrientationChanged);
                    _orientationThread = new Thread(
                        () =>
                        {
                            NativeMethods.RegisterOrientationChangeEvent(Win32.orientationDelegate);
                        });
                    _orientationThread.Start();
                }
                catch
                {
                    LogCodess.LOG_ERROR(LogCodess.ERROR_CODE.ORIENTATION_THREAD_START_FAILED, 0);
                }
            }
        }

        private void StartModeThread()
        {
            lock (_objSyncMode)
            {
                try
                {
                    if ((_modeThread != null) && (_modeThread.IsAlive))
                    {
                        _modeThread.Abort();
                    }

                    // Runs UnregisterEventHandler, the same call StopSensorThreads makes first,
                    // before the new mode delegate is registered.
                    NativeMethods.UnregisterEventHandler();
                    Win32.modeDelegate = new Win32.ModeDelegate(CallbackModeChanged);

                    _modeThread = new Thread(
                        () =>
                        {
                            NativeMethods.RegisterModeChangeEvent(Win32.modeDelegate);
                        });
                    _modeThread.Start();
                }
                catch
                {
                    LogCodess.LOG_ERROR(LogCodess.ERROR_CODE.MODE_THREAD_START_FAILED, 0);
                }
            }
        }

        public void StartDockThread()
        {
            lock (_objSyncDock)
            {
                try
                {
                    // Unlike the other two start methods, this one aborts no earlier thread; it
                    // runs once from the main thread and again after every dock interrupt.
                    Win32.dockDelegate = new Win32.DockDelegate(CallbackDockChanged);
                    _dockThread = new Thread(
                        () =>
                        {
                            NativeMethods.DeviceDock(Win32.dockDelegate);
                        });
                    _dockThread.Start();
                }
                catch
                {
                    LogCodess.LOG_ERROR(LogCodess.ERROR_CODE.DOCK_THREAD_START_FAILED, 0);
                }
            }
        }

        private void CallbackOrientationChanged()
        {
            if (SensorEventHandler != null)
            {
                // Orientation events carry no value, only the OrientationChanged kind.
                SensorEventHandler(null, new SensorEventArgs(SensorEvents.OrientationChanged));
            }
        }

        private void CallbackModeChanged(DeviceModes mode)
        {
            if (SensorEventHandler != null)
            {
                // The DeviceModes value is passed as its integer, reported under the
                // HingeAngleChanged kind.
                SensorEventHandler(null, new SensorEventArgs(SensorEvents.HingeAngleChanged, (int)mode));
            }
        }

        private void CallbackDockChanged(int dockInterruptState)
        {
            if (SensorEventHandler != null)
            {
                SensorEventHandler(null, new SensorEventArgs(SensorEvents.DockingChanged, dockInterruptState));
            }

            // Starting a new dock thread after raising the event re-registers the dock delegate,
            // so later interrupts keep arriving.
            StartDockThread();
        }

        private void CallbackGetDockChanged(int dockState)
        {
            if (SensorEventHandler != null)
            {
                // Reported with the same DockingChanged kind as interrupts, but the value is the
                // dock state passed to the startup callback.
                SensorEventHandler(null, new SensorEventArgs(SensorEvents.DockingChanged, dockState));
            }
        }
    }
}
