/*
 * Turns window, OS, registry and sensor events (docking, hinge posture, orientation) into
 * screen-mode decisions for the view model. A caller first stores event data with SetEventArgs and
 * then calls ProcessOSEvents or ProcessSensorEvents. Each of these filters the event through an
 * IsEventValid overload and sends it to a handler. The handler updates the singleton stores for
 * device status, settings, display mode view, external app details and registry, and returns
 * whether a notification is needed. If one is, DecideScreenModeViewToBeChanged picks the
 * ScreenModeViews value, and a SCREENMODEMESSAGE built from the stores' current state is sent
 * through ViewModelDisplay.Notify. Static helpers switch the selected view mode between single and
 * split.
 */
using ModeSwitcher.ViewModel;
using ModeSwitcher.Utilities;
using static ModeSwitcher.Utilities.Win32;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ModeSwitcher.Model
{
    // Model definition
    public class ModelScreenMode
    {
        /// <summary>
        /// Raised with a null sender. It carries Resume on console connect and display on, and
        /// Suspend on console disconnect and display off.
        /// </summary>
        public event EventHandler ModelScreenModeEvent;
        /// <summary>
        /// These static fields are shared by all instances and are reassigned from the singleton
        /// Instance properties each time an instance is constructed. The static methods below read
        /// the singletons directly instead of using these fields.
        /// </summary>
        static DatabaseDeviceStatus _databaseDeviceStatus;
        static DatabaseSettings _databaseSettings;
        static DatabaseDisplayModeView _databaseDisplayModeView;
        static DatabaseExternalAppDetails _databaseExternalAppDetails;
        static ModeSwitcherRegistry _modeSwitcherRegistry;

        /// <summary>
        /// ProcessOSEvents reads this directly, so the matching SetEventArgs overload must be
        /// called before it; if it is still null, the first OSEvent access throws.
        /// </summary>
        WindowOSEventArgs _windowHookEventArgs;
        /// <summary>
        /// ProcessSensorEvents and IsEventValid(SensorEvents) both read this, so it must be set
        /// before ProcessSensorEvents is called.
        /// </summary>
        SensorEventArgs _sensorEventArgs;

        // Constructor
        public ModelScreenMode()
        {
            _databaseDeviceStatus = DatabaseDeviceStatus.Instance;
            _databaseSettings = DatabaseSettings.Instance;
            _databaseDisplayModeView = DatabaseDisplayModeView.Instance;
            _databaseExternalAppDetails = DatabaseExternalAppDetails.Instance;
            _modeSwitcherRegistry = ModeSwitcherRegistry.Instance;
        }

        /// <summary>
        /// Only keeps the reference; nothing is processed until ProcessOSEvents runs.
        /// </summary>
        public void SetEventArgs(WindowOSEventArgs eventArgs)
        {
            _windowHookEventArgs = eventArgs;
        }

        public void SetEventArgs(SensorEventArgs eventArgs)
        {
            _sensorEventArgs = eventArgs;
        }

        /// <summary>
        /// Each handler below returns whether the screen-mode view should be recomputed and
        /// announced. Only that result, plus the duplicate-topology check inside
        /// DecideScreenModeViewToBeChanged, decides whether ViewModelDisplay.Notify is called.
        /// </summary>
        public void ProcessOSEvents()
        {
            if (!IsEventValid(_windowHookEventArgs.OSEvent))
            {
                return;
            }

            // Set only when an open or focus event produced a notification. The newly open app
            // record is then cleared after the message that carries it has been sent.
            bool newEventAppOpen = false;
            // Every listed case overwrites this. An OSEvent that no case matches keeps true and
            // still goes through view selection and notification.
            bool doNotifyRequired = true;
            Console.WriteLine("ModelScreenMode:ProccessNotifyViewModel::_windowHookEventArgs.HookEvent = "
                + _windowHookEventArgs.OSEvent.ToString() + " , " + _windowHookEventArgs.WindowHandle.ToString()
                + " , " + _windowHookEventArgs.OSSubEvent);
            switch (_windowHookEventArgs.OSEvent)
            {
                case WindowOSEvents.Application_MouseEvent:
                    {
                        // The sub-event is read as a window message. Left and right button-up show
                        // menus directly; the handler returns false in all cases, so clicks don't
                        // recompute the screen mode.
                        doNotifyRequired = ProcessSystemTrayIconClicked((WindowMessageEvents)_windowHookEventArgs.OSSubEvent);
                        break;
                    }
                case WindowOSEvents.OS_DisplaySettingsChanged:
                    {
                        doNotifyRequired = ProcessDisplaySettingsChanged();
                        break;
                    }
                // Display settings changing and events-thread shutdown are accepted but do no
                // work, so they only refresh the tray icon.
                case WindowOSEvents.OS_DisplaySettingsChanging:
                    {
                        doNotifyRequired = false;
                        break;
                    }
                case WindowOSEvents.OS_EventsThreadShutdown:
                    {
                        doNotifyRequired = false;
                        break;
                    }
                case WindowOSEvents.OS_PowerModeChanged:
                    {
                        // ProcessPowerModeChanged returns false for every mode, so power events
                        // only refresh the tray icon.
                        doNotifyRequired = ProcessPowerModeChanged((PowerModes)_windowHookEventArgs.OSSubEvent);
                        break;
                    }
                case WindowOSEvents.OS_SessionSwitch:
                    {
                        // Of all session switch reasons, only ConsoleDisconnect returns true and
                        // leads to a notification.
                        doNotifyRequired = ProcessSessionSwitch((SessionSwitchReason)_windowHookEventArgs.OSSubEvent);
                        break;
                    }
                case WindowOSEvents.OS_SessionEnd:
                    {
                        // Returns false; on shutdown or logoff while docked it only puts the
                        // device back into undocked display state.
                        doNotifyRequired = ProcessSystemEnding((SessionEndReasons)_windowHookEventArgs.OSSubEvent);
                        break;
                    }
                case WindowOSEvents.OS_UserPreferenceChanged:
                    {
                        doNotifyRequired = ProcessUserPreferenceChanged();
                        break;
                    }
                case WindowOSEvents.OS_DisplayOff:
                    {
                        // Display off and display on both return false. They update the sleep
                        // flags, adjust the dock display and raise Suspend or Resume on
                        // ModelScreenModeEvent.
                        doNotifyRequired = ProcessDisplayOff();
                        break;
                    }
                case WindowOSEvents.OS_DisplayOn:
                    {
                        doNotifyRequired = ProcessDisplayOn();
                        break;
                    }
                case WindowOSEvents.Registry_TabletModeChanged:
                    {
                        // Returns true only when OS tablet mode has just turned off.
                        doNotifyRequired = ProcessOSTabletModeStatusChanged();
                        break;
                    }
                case WindowOSEvents.Window_Closed:
                    {
                        // Updates the app list and thumbnail state only, then returns false.
                        doNotifyRequired = ProcessWindowClose(_windowHookEventArgs.WindowHandle);
                        break;
                    }
                case WindowOSEvents.Window_Restored:
                    {
                        doNotifyRequired = ProcessWindowRestore(_windowHookEventArgs.WindowHandle);
                        break;
                    }
                // Focus changes go through the same path as newly opened windows. In Single view
                // mode the handler returns false, so only split views get a notification.
                case WindowOSEvents.Window_FocusChanged:
                case WindowOSEvents.Window_Opened:
                    {
                        doNotifyRequired = ProcessNewWindowOpen(_windowHookEventArgs.WindowHandle);
                        if (doNotifyRequired) {
                            newEventAppOpen = true;
                        }
                        break;
                    }
            }

            // Runs for every valid OS event before the notification checks. In ProcessSensorEvents
            // it runs only when a notification is actually sent.
            UpdateSysTrayIconDisplay();

            // no notification is required
            if (!doNotifyRequired)
            {
                return;
            }

            // notify screen mode view to change
            var screenModeViewToDisplay = _databaseDisplayModeView.GetCurrentModeView();
            // May replace the view and may set doNotifyRequired to false, which happens in
            // duplicate topology when the current view is already Single.
            DecideScreenModeViewToBeChanged(ref screenModeViewToDisplay, ref doNotifyRequired);

            // notification is configured not to be performed
            if (!doNotifyRequired)
            {
                return;
            }

            ViewModelDisplay.Notify(
                GetConstructedScreenModeMessage(screenModeViewToDisplay));

            // Clearing happens after Notify because the message's SplitScreenMessage.NewlyOpenApp
            // and the secondary-screen check in DecideScreenModeViewToBeChanged both read the
            // newly open app.
            if (newEventAppOpen)
            {
                _databaseExternalAppDetails.ClearNewlyOpenApp();
            }
        }

        /// <summary>
        /// EventValue is cast to DockingStates for docking changes and to DeviceModes for hinge
        /// changes. Orientation events ignore it.
        /// </summary>
        public void ProcessSensorEvents()
        {
            // event is not valid to be processed, hence return
            if (!IsEventValid(_sensorEventArgs.SensorEvent))
            {
                return;
            }

            // Starts false, unlike the OS path, so a sensor event that no case matches produces no
            // notification.
            bool doNotifyRequired = false, wasExternalDisplayMain = false;
            List<ExternalApplication> appDataList = null;

            switch (_sensorEventArgs.SensorEvent)
            {
                case SensorEvents.DockingChanged:
                    {
                        // By the time this returns true, ProcessDockStateChanged has already
                        // written the new DockStatus, so the check below sees the post-change
                        // state.
                        doNotifyRequired = ProcessDockStateChanged((DockingStates)_sensorEventArgs.EventValue);
                        if (doNotifyRequired)
                        {
                            // The undock message gets the single-screen app list only when the
                            // device has just undocked in Single view mode. In every other case
                            // UndockScreenMessage.ExtAppList stays null.
                            if (ViewModes.Single == _databaseSettings.SelectedViewMode
                                && DockingStates.Undocked == _databaseDeviceStatus.DockStatus)
                            {
                                appDataList = _databaseExternalAppDetails.GetSingleScreenAppList();
                            }

                            // Marks that this docking change may leave the external display as
                            // main; that is confirmed against IsPrimary only after the
                            // notification.
                            wasExternalDisplayMain = true;
                        }
                        break;
                    }
                case SensorEvents.HingeAngleChanged:
                    {
                        // Returns true only when the hinge posture switched the view mode under
                        // the AlwaysChange setting, or when the setting matches none of the
                        // checked values.
                        doNotifyRequired = ProcessHingeChanged((DeviceModes)_sensorEventArgs.EventValue);
                        break;
                    }
                case SensorEvents.OrientationChanged:
                    {
                        // Returns false in every path, so orientation changes don't recompute the
                        // screen mode.
                        doNotifyRequired = ProcessNotifyOrientationChanged();
                        break;
                    }
            }

            if (!doNotifyRequired)
            {
                return;
            }

            var screenModeViewToDsiplay = _databaseDisplayModeView.GetCurrentModeView();

            DecideScreenModeViewToBeChanged(
                ref screenModeViewToDsiplay, ref doNotifyRequired);

            // notification is configured not to be performed
            if (!doNotifyRequired)
            {
                return;
            }

            var screenModeMessage = GetConstructedScreenModeMessage(
                screenModeViewToDsiplay,
                appDataList);

            // Refreshed after the message is built, so any view mode change made by the hinge
            // handler is already applied when the icon updates.
            UpdateSysTrayIconDisplay();

            ViewModelDisplay.Notify(screenModeMessage);

            // WasExternalDisplayMain is recorded only after a docking notification, and only when
            // the embedded display is not primary at that point.
            if (wasExternalDisplayMain && DeviceEmbeddedDisplay.IsPrimary == false)
            {
                // external screen is main
                _databaseDeviceStatus.WasExternalDisplayMain = true;
            }

            // Entering Single view drops the stored per-app data that the split views use.
            if (ScreenModeViews.Single == screenModeViewToDsiplay)
            {
                _databaseExternalAppDetails.ClearStoredApplicationData();
            }
        }

        /// <summary>
        /// The tray icon may not exist yet, for example before it is created, so the update is
        /// skipped while it is null. This method is static so other classes can call it without a
        /// model instance.
        /// </summary>
        public static void UpdateSysTrayIconDisplay()
        {
            if (ModeSwitcherSysTrayIcon.Instance.SystemTrayIcon != null)
            {
                ModeSwitcherSysTrayIcon.Instance.SystemTrayIcon.UpdateNotifyIcon();
            }
        }

        /// <summary>
        /// Has three outcomes. Duplicate topology forces Single, or suppresses the notification if
        /// Single is already shown. Secondary-only topology while docked returns Undocked without
        /// saving it. Otherwise GetScreenModeView maps the current device state to a view, which is
        /// saved as the current view.
        /// </summary>
        private void DecideScreenModeViewToBeChanged(
            ref ScreenModeViews screenmodeviewtodisplay,
            ref bool isperformnotify)
        {
            // Embedded display is in duplicate state
            // setting it to undock state
            if (DeviceEmbeddedDisplay.IsTopologyDuplicate)
            {
                // Single is already shown, so there is nothing to change; the caller returns
                // without notifying.
                if (ScreenModeViews.Single == _databaseDisplayModeView.GetCurrentModeView())
                {
                    isperformnotify = false;
                    return;
                }

                // When docked, the embedded screen goes back to undock display and auto-rotation
                // is reverted. When undocked, the thumbnail selection is dropped and the active
                // app is saved so the single view can show it.
                if (DockingStates.Docked == _databaseDeviceStatus.DockStatus)
                {
                    DeviceEmbeddedDisplay.SetScreenToUndockDisplay();
                    OSRegistry.RevertAutoRotation();
                }
                else
                {
                    _databaseExternalAppDetails.ClearSelectedThumbnailHandle();
                    _databaseExternalAppDetails.SaveActiveExtApp();
                }

                // The forced Single view is written to the store before the thumbnail is disposed,
                // and the caller is told to notify.
                screenmodeviewtodisplay = ScreenModeViews.Single;
                _databaseDisplayModeView.SetCurrentModeViewDisplay(screenmodeviewtodisplay);
                ModelUtility.DisposeThumbnail();
                isperformnotify = true;

                return;
            }

            // Saved before the view is computed so the message built afterwards holds the current
            // active app.
            _databaseExternalAppDetails.SaveActiveExtApp();

            var sensororientationview =
                DeviceEmbeddedDisplay.CurrentOrientation;

            // In this case the view is not written through SetCurrentModeViewDisplay and the
            // thumbnail is kept, unlike the general path below.
            if (DeviceEmbeddedDisplay.IsTopologySecondaryOnly
                && DockingStates.Docked == _databaseDeviceStatus.DockStatus)
            {
                screenmodeviewtodisplay = ScreenModeViews.Undocked;
                isperformnotify = true;

                return;
            }

            // Same rule as ProcessNewWindowOpen. With zero or one non-active split app and a newly
            // opened app present, the active app is treated as being on the secondary screen. With
            // two or more non-active apps the flag is left as it is.
            if (_databaseExternalAppDetails.GetSplitScreenNonActiveAppList().Count <= 1 &&
                _databaseExternalAppDetails.GetNewlyOpenApp() != null)
            {
                _databaseDeviceStatus.SetActiveExtAppInSecondaryScreen();
            }

            // IsDockStateChanged is passed in before being reset below.
            screenmodeviewtodisplay = _databaseDisplayModeView.GetScreenModeView(
                    sensororientationview,
                    _databaseDeviceStatus.OSTabletModeState,
                    _databaseDeviceStatus.DockStatus,
                    _databaseDeviceStatus.IsDockStateChanged,
                    _databaseDeviceStatus.IsActiveExtAppInSecondaryScreen,
                    ModelUtility.IsShowThumbnail(),
                    _databaseSettings.SelectedViewMode);

            // Reset after being consumed, so a dock change affects only the next view decision
            // after it.
            _databaseDeviceStatus.IsDockStateChanged = false;
            // Runs only on the move into Docked view. The current auto-rotation state is saved to
            // the registry under RotationLockStateWhenKbdUndocked, and ScreenViewModeDockStatus is
            // set to Docked so later decisions while still docked don't overwrite the saved value.
            if (ScreenModeViews.Docked == screenmodeviewtodisplay
                && DockingStates.Docked != _databaseDeviceStatus.ScreenViewModeDockStatus)
            {
                _modeSwitcherRegistry.SetKeyValue(RegistryType.RotationLockStateWhenKbdUndocked, OSRegistry.AutoRotationState);
                _databaseDeviceStatus.ScreenViewModeDockStatus = DockingStates.Docked;
            }
            else if (ScreenModeViews.Undocked == screenmodeviewtodisplay)
            {
                OSRegistry.RevertAutoRotation();
                _databaseDeviceStatus.ScreenViewModeDockStatus = DockingStates.Undocked;
            }

            _databaseDisplayModeView.SetCurrentModeViewDisplay(screenmodeviewtodisplay);
            ModelUtility.DisposeThumbnail();
            isperformnotify = true;
        }

        /// <summary>
        /// Static so the hinge handler and outside callers can switch modes. It resets the
        /// secondary-screen flag and the thumbnail selection before changing SelectedViewMode.
        /// </summary>
        public static void SetSingleScreenView()
        {
            // saving externalappslist to single applist & restore the views
            DatabaseExternalAppDetails databaseExternalAppDetails = DatabaseExternalAppDetails.Instance;
            DatabaseSettings databaseSettings = DatabaseSettings.Instance;
            var databaseDeviceStatus = DatabaseDeviceStatus.Instance;
            databaseDeviceStatus.ResetActiveExtAppInSecondaryScreen();
            databaseExternalAppDetails.ClearSelectedThumbnailHandle();

                // When leaving a split mode and no single-screen app list is stored (Count is
                // zero), the active app is saved and maximized. With a stored list, windows are
                // left as they are.
                if (ViewModes.Single != databaseSettings.SelectedViewMode
                    && 0 >= databaseExternalAppDetails.GetSingleScreenAppList().Count)
                {
                    databaseExternalAppDetails.SaveActiveExtApp();
                    ExternalApplication appdetails = databaseExternalAppDetails.GetActiveExtApp();

                if (appdetails != null)
                {
                    appdetails.Maximize();
                }
            }

            databaseSettings.SelectedViewMode = ViewModes.Single;
        }

        /// <summary>
        /// All open apps are stored first. When leaving Single, the secondary-screen flag is reset
        /// and the single-screen app list is taken as a snapshot.
        /// </summary>
        public static void SetSplitScreenView(ViewModes splittype)
        {
            DatabaseExternalAppDetails databaseExternalAppDetails = DatabaseExternalAppDetails.Instance;
            DatabaseSettings databaseSettings = DatabaseSettings.Instance;
            DatabaseDeviceStatus databaseDeviceStatus = DatabaseDeviceStatus.Instance;
            databaseExternalAppDetails.StoreAllOpenExtAppInDatabase();
            if (ViewModes.Single == databaseSettings.SelectedViewMode)
            {
                databaseDeviceStatus.ResetActiveExtAppInSecondaryScreen();
                databaseExternalAppDetails.SetSingleScreenAppList();
            }
            databaseSettings.SelectedViewMode = splittype;
            // Both settings get the same value, so SelectedSplitMode remembers the last split
            // type. ProcessHingeChanged uses it to restore that split type on Laptop or Book
            // postures.
            databaseSettings.SelectedSplitMode = splittype;
        }

        public static void SetCurrentModeViewDisplay(ScreenModeViews screenmodeviewtodisplay)
        {
            DatabaseDisplayModeView.Instance.SetCurrentModeViewDisplay(screenmodeviewtodisplay);
        }

        /// <summary>
        /// While the topology is secondary-only, only mouse and display-settings-changed events
        /// pass. In all other cases, OSTabletModeState is refreshed from the registry here before
        /// the checks, and IsEventValid(SensorEvents) reads that cached value without refreshing
        /// it.
        /// </summary>
        private bool IsEventValid(WindowOSEvents events)
        {
            // topology is only secondary (external display) 
            // accepting only Display Settings changed event 
            // and notification event
            if (DeviceEmbeddedDisplay.IsTopologySecondaryOnly)
            {
                if (events == WindowOSEvents.Application_MouseEvent ||
                    events == WindowOSEvents.OS_DisplaySettingsChanged)
                {
                    return true;
                }
                return false;
            }

            _databaseDeviceStatus.OSTabletModeState = OSRegistry.TabletModeState;
            // With OS tablet mode on, only the tablet-mode change event passes, so the model can
            // react when tablet mode turns off.
            if (WindowOSEvents.Registry_TabletModeChanged != events
                && OSTabletModes.On == _databaseDeviceStatus.OSTabletModeState)
            {
                return false;
            }

            // rejecting open, close, focus changed, restore and user preference events
            // when the device is in docking state.
            if ((events == WindowOSEvents.Window_Opened ||
                events == WindowOSEvents.Window_Closed ||
                events == WindowOSEvents.Window_FocusChanged ||
                events == WindowOSEvents.OS_UserPreferenceChanged ||
                events == WindowOSEvents.Window_Restored) &&
                DockingStates.Docked == _databaseDeviceStatus.DockStatus)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The only caller passes _sensorEventArgs.SensorEvent, so every rejection here needs a
        /// non-docking event. Docking changes therefore always pass. Hinge and orientation events
        /// are dropped in OS tablet mode, in secondary-only topology, while docked, or in duplicate
        /// topology.
        /// </summary>
        private bool IsEventValid(SensorEvents events)
        {
            // accecpting only docking events when OS tablet mode is on
            if (SensorEvents.DockingChanged != events
                && OSTabletModes.On == _databaseDeviceStatus.OSTabletModeState)
            {
                return false;
            }

            // sensor events are rejected
            // if the topology is secondary only
            if (SensorEvents.DockingChanged != _sensorEventArgs.SensorEvent
                && DeviceEmbeddedDisplay.IsTopologySecondaryOnly)
            {
                return false;
            }

            if (DockingStates.Docked == _databaseDeviceStatus.DockStatus
                && SensorEvents.DockingChanged != events)
            {
                return false;
            }

            // accepting changed docking state
            // if the embedded display is in duplicate state
            if (SensorEvents.DockingChanged != events
                && DeviceEmbeddedDisplay.IsTopologyDuplicate)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// All five sub-messages are filled from the current store state whatever view is chosen.
        /// The active app is read once, so the single, split and dock parts share the same object.
        /// </summary>
        private SCREENMODEMESSAGE GetConstructedScreenModeMessage(
            ScreenModeViews screenmodeviewtodisplay,
            List<ExternalApplication> undockesinglescreenappdetails = null)
        {
            ExternalApplication activeapp = _databaseExternalAppDetails.GetActiveExtApp();

            SCREENMODEMESSAGE screenModeDisplayMessage = new SCREENMODEMESSAGE
            {
                ScreenModeViewToDisplay = screenmodeviewtodisplay,
                SingleScreenMessage = new SINGLESCREENMESSAGE
                {
                    ExtAppList = _databaseExternalAppDetails.GetSingleScreenAppList(),
                    ActiveApp = activeapp
                },
                SplitScreenMessage = new SPLITSCREENMESSAGE
                {
                    DeviceOrientation = (DeviceEmbeddedDisplay.CurrentOrientation),
                    SelectedViewMode = (_databaseSettings.SelectedViewMode),
                    NonActiveExtAppList = (_databaseExternalAppDetails.GetSplitScreenNonActiveAppList()),
                    ExistingSameAppArea = (_databaseExternalAppDetails.ExistingSameAppArea),
                    SelectedThumnailApp = (_databaseExternalAppDetails.GetSelectedThumnailApp()),
                    NewlyOpenApp = (_databaseExternalAppDetails.GetNewlyOpenApp()),
                    ActiveApp = (activeapp),
                    ExtAppCount = (_databaseExternalAppDetails.ExtAppCount)
                },
                UndockScreenMessage = new UNDOCKSCREENMESSAGE
                {
                    ExtAppList = (undockesinglescreenappdetails)
                },
                DockScreenMessage = new DOCKSCREENMESSAGE
                {
                    ActiveExtApp = (activeapp),
                    ExtAppList = (_databaseExternalAppDetails.GetAllExternalAppList())
                }
            };

            return screenModeDisplayMessage;
        }

        private void DisplaySettingsMenu()
        {
            // Reached from a tray right-click, yet isSysTrayIconClicked is sent as false.
            ViewModelDisplay.Notify(new UISCREENMESSAGE
            {
                MSWindowToDisplay = ModeSwitcherWindows.SettingMenu,
                isSysTrayIconClicked = false
            });
        }

        /// <summary>
        /// Reached with true from a tray left-click and with false from a hinge change under the
        /// AlwaysAsk setting. The checks below all apply in both cases.
        /// </summary>
        private void DisplayOnFoldMenu(bool isSysTrayIconClicked)
        {
            // menu should not be displayed if doceked
            if (DockingStates.Docked == _databaseDeviceStatus.DockStatus)
            {
                return;
            }

            // need not display menu when topology is duplicate state
            if (DeviceEmbeddedDisplay.IsTopologyDuplicate)
            {
                return;
            }

            // menu should not be no displayed when primary is not set
            if (false == DeviceEmbeddedDisplay.IsPrimary)
            {
                return;
            }

            ViewModelDisplay.Notify(new UISCREENMESSAGE
            {
                MSWindowToDisplay = ModeSwitcherWindows.OnFoldMenu,
                isSysTrayIconClicked = isSysTrayIconClicked
            });
        }

        /// <summary>
        /// The window is added to the full app list in every view mode, together with its cloaked
        /// flag. Only split modes go on to set up the same-app area, the secondary-screen flag and
        /// the newly open app, and return true.
        /// </summary>
        private bool ProcessNewWindowOpen(IntPtr hWND)
        {
            // Add new App details
            var appToAdd = new ExternalApplication(hWND);
            _databaseExternalAppDetails.AddInAllExternalAppList(appToAdd, ExternalApplication.IsWindowCloaked(hWND));
            if (ViewModes.Single == _databaseSettings.SelectedViewMode)
            {
                return false;
            }

            // Reset to an empty rectangle so that an area computed for an earlier window doesn't
            // carry over to this message.
            _databaseExternalAppDetails.ExistingSameAppArea = new Rectangle(0, 0, 0, 0);
            ExternalApplication foundexistingsameapp = _databaseExternalAppDetails.GetFoundExistingSameApp(appToAdd);
            if (foundexistingsameapp != null)
            {
                // If another window of the same app already exists, its area is reduced to the
                // screen half that holds that window's origin.
                _databaseExternalAppDetails.ExistingSameAppArea =
                    GetComputedExistingSameAppArea(foundexistingsameapp.WindowArea);
            }

            // checking whether there is the osactive app in secondary screen
            if (_databaseExternalAppDetails.GetSplitScreenNonActiveAppList().Count <= 1)
            {
                _databaseDeviceStatus.SetActiveExtAppInSecondaryScreen();
            }

            _databaseExternalAppDetails.SetNewlyOpenApp(appToAdd);
            return true;
        }

        private bool ProcessWindowRestore(IntPtr hWND)
        {
            return false;
        }

        /// <summary>
        /// Clears the thumbnail selection when that thumbnail belongs to the closing window, then
        /// removes the window. The thumbnail is disposed once one or no external apps remain.
        /// Returns false in every path.
        /// </summary>
        private bool ProcessWindowClose(IntPtr hWND)
        {
            if (null != _databaseExternalAppDetails.GetSelectedThumnailApp()
                    && _databaseExternalAppDetails.GetSelectedThumnailApp().Equals(hWND))
            {
                _databaseExternalAppDetails.ClearSelectedThumbnailHandle();
            }

            _databaseExternalAppDetails.RemoveInAllExternalAppList(hWND);

            if (1 >= _databaseExternalAppDetails.ExtAppCount)
            {
                ModelUtility.DisposeThumbnail();
            }

            return false;
        }

        /// <summary>
        /// Docked and undocked states are handled separately. Docked: only notify if the dock state
        /// has not just changed and one of the listed conditions holds. Undocked: refresh scaling
        /// and resolution first, then return early for secondary-only topology or for Single mode
        /// outside the Docked view. Both paths then check whether the embedded display is primary.
        /// </summary>
        private bool ProcessDisplaySettingsChanged()
        {
            LogCodess.LOG_INFORMATION(
                LogCodess.INFORMATION_CODE.HANDLE_DISPLAY_SETTING_CHANGED_EVENT);

            bool doNotifyRequired = true;

            // this has to be always called first to get the correct status updates from the APIs
            DeviceEmbeddedDisplay.GetUpdates();

            // check for the change in screen topology
            var currentTopology = NativeMethods.GetScreenTopology();
            // The current topology is saved right after the comparison, so the next event compares
            // against this one.
            bool topologyChanged = (currentTopology != _databaseDeviceStatus.SavedTopology);
            _databaseDeviceStatus.SavedTopology = currentTopology;

            // Dock status update
            bool isDocked = DeviceEmbeddedDisplay.IsDocked;

            // check whether the device has been docked or undocked
            if (_databaseDeviceStatus.DockStatus == DockingStates.Docked)
            {
                // The three cases below are combined with OR. Any one of them turns the
                // notification back on, as long as IsDockStateChanged is false.
                doNotifyRequired = false;
                // Case 1 : no change in dock status with change in screen topology
                // but call the notification event
                if (!_databaseDeviceStatus.IsDockStateChanged && topologyChanged)
                {
                    doNotifyRequired = true;
                }

                // Case 2 : no change in dock status while the display is not docked - call notification event
                if (!_databaseDeviceStatus.IsDockStateChanged && !isDocked)
                {
                    doNotifyRequired = true;
                }

                // Case 3 : no change in dock status with a changed orientation - call notification event
                if (!_databaseDeviceStatus.IsDockStateChanged && DeviceEmbeddedDisplay.CurrentOrientation != DeviceSensorOrientations.Landscape)
                {
                    doNotifyRequired = true;
                }
            }
            else
            {
                // Scaling and screen resolution are refreshed on every undocked display change. If
                // the hardware reports docked while the status is still undocked, the embedded
                // screen is put into undock display.
                _databaseDeviceStatus.ScalingFactor = DeviceEmbeddedDisplay.DPIScalingWithoutUsingHDC;
                _modeSwitcherRegistry.SaveDeviceScreenResolution();
                if (isDocked)
                {
                    DeviceEmbeddedDisplay.SetScreenToUndockDisplay();
                }
            
                if (DeviceEmbeddedDisplay.IsTopologySecondaryOnly)
                {
                    ModelUtility.DisposeThumbnail();
                    return false;
                }

                if (_databaseSettings.SelectedViewMode == ViewModes.Single && _databaseDisplayModeView.GetCurrentModeView() != ScreenModeViews.Docked)
                {
                    return false;
                }
            }

            // The embedded display is not primary. When docked, the screen goes back to undock
            // display only with the lid open and the hardware docked. When undocked, the thumbnail
            // is disposed and the active app is brought to the foreground and maximized. Both
            // paths return false.
            if (false == DeviceEmbeddedDisplay.IsPrimary)
            {
                if (_databaseDeviceStatus.DockStatus == DockingStates.Docked)
                {
                    if (DeviceEmbeddedDisplay.IsLidOpened && DeviceEmbeddedDisplay.IsDocked)
                    {
                        // Return to undock display only when the lid is open.
                        DeviceEmbeddedDisplay.SetScreenToUndockDisplay();
                        OSRegistry.RevertAutoRotation();
                        _databaseDeviceStatus.WasExternalDisplayMain = true;
                    }

                    return false;
                }
                ModelUtility.DisposeThumbnail();
                _databaseExternalAppDetails.SaveActiveExtApp();

                var appdetails = _databaseExternalAppDetails.GetActiveExtApp();
                if (appdetails != null)
                {
                    appdetails.SetAsForeground();
                    appdetails.Maximize();
                }

                _databaseDeviceStatus.WasExternalDisplayMain = true;
                return false;
            }
            else if (true == _databaseDeviceStatus.WasExternalDisplayMain)
            {
                doNotifyRequired = true;
                _databaseDeviceStatus.WasExternalDisplayMain = false;
            }

            return doNotifyRequired;
        }

        /// <summary>
        /// Returns false in every path, so user preference changes don't trigger a screen-mode
        /// notification. The OS message with code 126 is posted only when the embedded display is
        /// primary and the current view is not Single, Docked or Undocked.
        /// </summary>
        private bool ProcessUserPreferenceChanged()
        {
            var screenmodeviews = _databaseDisplayModeView.GetCurrentModeView();

            if (false == DeviceEmbeddedDisplay.IsPrimary)
            {
                return false;
            }
            if (ScreenModeViews.Single == screenmodeviews)
            {
                return false;
            }

            if (ScreenModeViews.Docked == screenmodeviews)
            {
                return false;
            }

            if (ScreenModeViews.Undocked == screenmodeviews)
            {
                return false;
            }

            ModelUtility.SendOSPostMessage(126);

            return false;
        }

        /// <summary>
        /// Only shutdown and logoff are acted on, and only while docked. The device is marked
        /// undocked with IsDockStateChanged set, so the next view decision sees a dock change.
        /// </summary>
        private bool ProcessSystemEnding(SessionEndReasons reasons)
        {
            // shut down
            // close event
            if (reasons == SessionEndReasons.SystemShutdown
                || reasons == SessionEndReasons.Logoff)
            {
                if (DockingStates.Docked == _databaseDeviceStatus.DockStatus)
                {
                    OSRegistry.RevertAutoRotation();
                    _databaseDeviceStatus.DockStatus = DockingStates.Undocked;
                    _databaseDeviceStatus.IsDockStateChanged = true;
                    DeviceEmbeddedDisplay.SetScreenToUndockDisplay();
                }
            }
            return false;
        }

        private bool ProcessPowerModeChanged(PowerModes mode)
        {
            bool doNotifyRequired = false;

            switch (mode)
            {
                case (PowerModes.Resume):
                    {
                        break;
                    }
                case (PowerModes.StatusChange):
                    {
                        break;
                    }
                case (PowerModes.Suspend):
                    {
                        break;
                    }
            }
            return doNotifyRequired;
        }

        /// <summary>
        /// For every reason, the display state and saved topology are refreshed first, so the next
        /// display-settings event compares against the topology at switch time.
        /// </summary>
        private bool ProcessSessionSwitch(SessionSwitchReason reason)
        {
            LogCodess.LOG_INFORMATION(
                LogCodess.INFORMATION_CODE.HANDLE_SESSION_SWITCH_EVENT, (int)reason);

            bool doNotifyRequired = false;
            DeviceEmbeddedDisplay.GetUpdates();
            _databaseDeviceStatus.SavedTopology = NativeMethods.GetScreenTopology();

            switch (reason)
            {
                case (SessionSwitchReason.SessionLock):
                    {
                        _databaseDeviceStatus.IsSessionLocked = true;

                        break;
                    }
                case (SessionSwitchReason.ConsoleConnect):
                    {
                        // Resume is raised before auto-rotation is reverted, and there is no
                        // notification for this reason.
                        ModelScreenModeEvent?.Invoke(null,
                            new ModelScreenModeEventArgs(ModelScreenModeEvents.Resume));

                        OSRegistry.RevertAutoRotation();

                        doNotifyRequired = false;

                        break;
                    }
                case (SessionSwitchReason.ConsoleDisconnect):
                    {
                        // The state is forced to undocked and marked as changed before Suspend is
                        // raised. This is the only reason that returns true.
                        _databaseDeviceStatus.DockStatus = DockingStates.Undocked;
                        _databaseDeviceStatus.IsDockStateChanged = true;
                        doNotifyRequired = true;

                        ModelScreenModeEvent?.Invoke(null,
                            new ModelScreenModeEventArgs(ModelScreenModeEvents.Suspend));

                        break;
                    }
                case (SessionSwitchReason.SessionUnlock):
                    {
                        _databaseDeviceStatus.IsSessionLocked = false;

                        // Unlocking closes the Windows Start button through ModelUtility and only
                        // records the lock state change.
                        ModelUtility.CloseWindowsStartButton();

                        break;
                    }
                default:
                    {
                        doNotifyRequired = false;

                        break;
                    }
            }

            return doNotifyRequired;
        }

        /// <summary>
        /// The tablet-mode state is refreshed from the registry again, because the validator's
        /// earlier read may be out of date by the time this handler runs.
        /// </summary>
        private bool ProcessOSTabletModeStatusChanged()
        {
            _databaseDeviceStatus.OSTabletModeState = OSRegistry.TabletModeState;
            // Tablet mode off: open apps are stored and true is returned, so the view is
            // recomputed.
            if (OSTabletModes.Off == _databaseDeviceStatus.OSTabletModeState)
            {
                // called for storing all external app details for restoring previous state.
                _databaseExternalAppDetails.StoreAllOpenExtAppInDatabase();
                return true;
            }

            // Tablet mode on: the thumbnail is disposed, and if the Docked view is showing, the
            // screen goes back to undock display with auto-rotation reverted. Returns false.
            ModelUtility.DisposeThumbnail();

            // losing desktop mode 
            if (ScreenModeViews.Docked == _databaseDisplayModeView.GetCurrentModeView())
            {
                DeviceEmbeddedDisplay.SetScreenToUndockDisplay();
                OSRegistry.RevertAutoRotation();
            }
            return false;
        }

        /// <summary>
        /// On display on, the display state is refreshed, the dock or undock display is chosen from
        /// the device dock state, open apps are stored and the resolution is saved. Resume is
        /// raised and false is returned.
        /// </summary>
        private bool ProcessDisplayOn()
        {
            LogCodess.LOG_INFORMATION(
                LogCodess.INFORMATION_CODE.HANDLE_DISPLAY_ON_EVENT);

            DeviceEmbeddedDisplay.GetUpdates();
            _databaseDeviceStatus.SavedTopology = NativeMethods.GetScreenTopology();

            if (1 == NativeMethods.GetDeviceDockState(true))
            {
                DeviceEmbeddedDisplay.SetScreenToDockDisplay();
            }
            else
            {
                DeviceEmbeddedDisplay.SetScreenToUndockDisplay();
            }

            // called for storing all external app details for restoring previous state.
            _databaseExternalAppDetails.StoreAllOpenExtAppInDatabase();

            // EnteredInSleep set by ProcessDisplayOff becomes WokeFromSleep here.
            // ProcessHingeChanged clears WokeFromSleep, and ProcessNotifyOrientationChanged checks
            // it.
            if (true == _databaseDeviceStatus.EnteredInSleep)
            {
                _databaseDeviceStatus.EnteredInSleep = false;
                _databaseDeviceStatus.WokeFromSleep = true;
            }

            _modeSwitcherRegistry.SaveDeviceScreenResolution();

            ModelScreenModeEvent?.Invoke(null,
                new ModelScreenModeEventArgs(ModelScreenModeEvents.Resume));

            return false;
        }

        /// <summary>
        /// On display off, EnteredInSleep is marked. While undocked, the current auto-rotation
        /// state is saved to the registry. Suspend is raised last, after any dock state change
        /// below.
        /// </summary>
        private bool ProcessDisplayOff()
        {
            _databaseDeviceStatus.EnteredInSleep = true;

            if (DockingStates.Undocked == _databaseDeviceStatus.DockStatus)
            {
                _modeSwitcherRegistry.SetKeyValue(RegistryType.RotationLockStateWhenKbdUndocked, OSRegistry.AutoRotationState);
            }

            // When the device dock state query returns 1, the status is forced to undocked with
            // IsDockStateChanged set, the screen goes to undock display and auto-rotation is
            // reverted.
            if (1 == NativeMethods.GetDeviceDockState(true))
            {
                _databaseDeviceStatus.DockStatus = DockingStates.Undocked;
                _databaseDeviceStatus.IsDockStateChanged = true;
                DeviceEmbeddedDisplay.SetScreenToUndockDisplay();
                OSRegistry.RevertAutoRotation();

            }

            ModelScreenModeEvent?.Invoke(null,
                new ModelScreenModeEventArgs(ModelScreenModeEvents.Suspend));

            return false;
        }

        /// <summary>
        /// Public entry point that shows the fold menu as if the tray icon was clicked; the usual
        /// dock, duplicate and primary checks still apply.
        /// </summary>
        public void ProcessModeSwitcherIconClicked()
        {
            DisplayOnFoldMenu(true);
        }

        public void ProcessModeSwitcherIconRightClicked()
        {
            DisplaySettingsMenu();
        }

        /// <summary>
        /// The posture is always stored. What happens next depends on SelectedMenuSettings.
        /// AlwaysAsk shows the menu, NeverAsk does nothing, and AlwaysChange switches the view mode
        /// for some postures. Reaching the end clears IsFromReboot and returns true, which also
        /// happens for a settings value that none of the checks match.
        /// </summary>
        private bool ProcessHingeChanged(DeviceModes mode)
        {
            _databaseDeviceStatus.HingeAngleMode = mode;
            // The first hinge event after waking closes the Start button. Under AlwaysChange it
            // also stops, so that report doesn't switch the view mode.
            if (true == _databaseDeviceStatus.WokeFromSleep)
            {
                _databaseDeviceStatus.WokeFromSleep = false;

                // this is to prevent on fold event which happens once the system boots up (post wakeup)
                ModelUtility.CloseWindowsStartButton();

                if (MenuSettings.AlwaysChange == _databaseSettings.SelectedMenuSettings)
                {
                    return false;
                }
            }

            if (MenuSettings.AlwaysAsk == _databaseSettings.SelectedMenuSettings)
            {
                try
                {
                    // Sends a key-up for the left Windows key before showing the menu. A failure
                    // is only logged, and the menu is still shown.
                    ModelUtility.FireKeyUp((int)WindowsVirtualKey.VK_LWIN);
                }
                catch
                {
                    LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.FIRE_KEY_UP_FAILED);
                }

                DisplayOnFoldMenu(false);

                return false;
            }

            if (MenuSettings.NeverAsk == _databaseSettings.SelectedMenuSettings)
            {
                return false;
            }

            if (MenuSettings.AlwaysChange == _databaseSettings.SelectedMenuSettings)
            {
                switch (mode)
                {
                    case DeviceModes.Laptop:
                    case DeviceModes.Book:
                        {
                            // For example, in Book posture with the view mode already equal to the
                            // saved split mode and IsFromReboot false, nothing happens. After a
                            // reboot the same state applies the split view again and returns true.
                            if (_databaseSettings.SelectedViewMode == _databaseSettings.SelectedSplitMode
                                && false == _databaseDeviceStatus.IsFromReboot)
                            {
                                return false;
                            }
                            SetSplitScreenView(_databaseSettings.SelectedSplitMode);
                            break;
                        }
                    case DeviceModes.Tablet:
                    case DeviceModes.PTablet:
                        {
                            // Tablet postures switch to Single unless it is already selected.
                            if (ViewModes.Single == _databaseSettings.SelectedViewMode)
                            {
                                return false;
                            }
                            SetSingleScreenView();
                            break;
                        }
                    // These postures don't change the view mode and produce no notification.
                    case DeviceModes.Tent:
                    case DeviceModes.Undefined:
                    case DeviceModes.RTablet:
                    case DeviceModes.XTablet:
                    case DeviceModes.LidClosed:
                        return false;
                }
            }
            _databaseDeviceStatus.IsFromReboot = false;
            return true;
        }

        /// <summary>
        /// The new DockStatus is saved before the primary and duplicate checks, so changes that are
        /// ignored are still recorded. IsDockStateChanged is set only when the change goes on to a
        /// notification.
        /// </summary>
        private bool ProcessDockStateChanged(DockingStates docking)
        {
            // No update required
            if (docking == _databaseDeviceStatus.DockStatus)
            {
                return false;
            }

            // Set the Dock state
            _databaseDeviceStatus.DockStatus = docking;

            // External display does not have Focus - Hence ignore
            if (false == DeviceEmbeddedDisplay.IsPrimary)
            {
                return false;
            }

            // Screen is in duplicate topology - Hence ignore
            if (DeviceEmbeddedDisplay.IsTopologyDuplicate)
            {
                return false;
            }

            _databaseDeviceStatus.IsDockStateChanged = true;

            // When undocking from a split mode, open apps are stored. When docking, the resolution
            // is saved; in Single mode, open apps are also stored and the single-screen app list
            // is taken as a snapshot.
            if (DockingStates.Undocked == docking)
            {
                // Store open apps
                if (_databaseSettings.SelectedViewMode != ViewModes.Single)
                {
                    _databaseExternalAppDetails.StoreAllOpenExtAppInDatabase();
                }
            }
            else
            {
                ModeSwitcherRegistry.Instance.SaveDeviceScreenResolution();

                if (ViewModes.Single == _databaseSettings.SelectedViewMode)
                {
                    _databaseExternalAppDetails.StoreAllOpenExtAppInDatabase();
                    _databaseExternalAppDetails.SetSingleScreenAppList();
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false in every path. The Start button is closed only when the event does not
        /// follow a reboot or a wake from sleep.
        /// </summary>
        private bool ProcessNotifyOrientationChanged()
        {
            if (_databaseDeviceStatus.IsFromReboot || _databaseDeviceStatus.WokeFromSleep)
            {
                return false;
            }
            
            ModelUtility.CloseWindowsStartButton();

            return false;
        }

        /// <summary>
        /// Only left and right button-up messages are acted on. Returns false in every path so that
        /// clicks don't trigger a screen-mode notification.
        /// </summary>
        private bool ProcessSystemTrayIconClicked(WindowMessageEvents windowMessageEvents)
        {
            if (WindowMessageEvents.WM_LBUTTONUP == windowMessageEvents)
            {
                ProcessModeSwitcherIconClicked();
            }
            if (WindowMessageEvents.WM_RBUTTONUP == windowMessageEvents)
            {
                ProcessModeSwitcherIconRightClicked();
            }
            return false;
        }

        /// <summary>
        /// Returns the half of the embedded screen bounds that contains the origin of the given
        /// window. Landscape orientations split into left and right halves by X; the other
        /// orientations split into top and bottom halves by Y.
        /// </summary>
        private Rectangle GetComputedExistingSameAppArea(Rectangle sameapparea)
        {
            Rectangle computedsameapparea;
            Rectangle maximizedsameapparea = DeviceEmbeddedDisplay.GetScreen().Bounds;

            DeviceSensorOrientations sensororientation = DeviceEmbeddedDisplay.CurrentOrientation;
            if (sensororientation == DeviceSensorOrientations.Landscape
                    || sensororientation == DeviceSensorOrientations.LandscapeFlipped)
            {
                // For example, landscape bounds of 0,0 with size 2000x1200 and a window at X 1200:
                // 1000 <= 1200, so the result is X 1000, width 1000, height 1200. Width is halved
                // with integer division, so an odd width of 1999 gives halves of 999 pixels.
                if ((maximizedsameapparea.X + maximizedsameapparea.Width / 2) <= sameapparea.X)
                {
                    computedsameapparea =
                        new Rectangle()
                        {
                            X = maximizedsameapparea.X + (maximizedsameapparea.Width / 2),
                            Y = maximizedsameapparea.Y,
                            Width = (maximizedsameapparea.Width / 2),
                            Height = maximizedsameapparea.Height
                        };
                }
                else
                {
                    computedsameapparea =
                        new Rectangle()
                        {
                            X = maximizedsameapparea.X,
                            Y = maximizedsameapparea.Y,
                            Width = (maximizedsameapparea.Width / 2),
                            Height = maximizedsameapparea.Height
                        };
                }
            }
            else
            {
                // For example, portrait bounds of 0,0 with size 1200x2000 and a window at Y 500:
                // 1000 > 500, so the result is the top half at Y 0 with height 1000.
                if ((maximizedsameapparea.Y + maximizedsameapparea.Height / 2) <= sameapparea.Y)
                {
                    computedsameapparea =
                        new Rectangle()
                        {
                            X = maximizedsameapparea.X,
                            Y = maximizedsameapparea.Y + (maximizedsameapparea.Height / 2),
                            Width = maximizedsameapparea.Width,
                            Height = (maximizedsameapparea.Height / 2)
                        };
                }
                else
                {
                    computedsameapparea =
                        new Rectangle()
                        {
                            X = maximizedsameapparea.X,
                            Y = maximizedsameapparea.Y,
                            Width = maximizedsameapparea.Width,
                            Height = (maximizedsameapparea.Height / 2)
                        };
                }
            }

            return computedsameapparea;
        }
    }
}
