/*
 * Drives the menu that switches between single, split and flipped-split views. ProcessOnLoad must
 * run first: it stores the callback that closes the menu and starts a five-second timer that
 * closes it if nothing is picked. A click stops that timer, applies the chosen mode only if it
 * differs from the saved view mode, then starts a half-second timer that closes the menu. Applying
 * a mode sets the screen view through ModelScreenMode, saves the active external app, builds a
 * message from DatabaseExternalAppDetails, disposes the thumbnail, refreshes the tray icon,
 * notifies ViewModelDisplay and records the resulting mode view.
 */
using ModeSwitcher.Model;
using ModeSwitcher.Utilities;
using ModeSwitcher.ViewModel;
using System;
using System.Linq;
using System.Windows;

namespace ModeSwitcher.Model
{
    class ModelOnfoldMenu
    {
        private DatabaseDeviceStatus _databaseDeviceStatus = DatabaseDeviceStatus.Instance;
        private DatabaseSettings _databaseSettings = DatabaseSettings.Instance;
        private DatabaseExternalAppDetails _databaseExternalAppDetails = DatabaseExternalAppDetails.Instance;
        private DatabaseDisplayModeView _databaseDisplayModeView = DatabaseDisplayModeView.Instance;
        /// <summary>
        /// Holds the view mode in effect before the latest split change. It starts as Single, only
        /// ProcessSplitScreenDisplay updates it, and IsInvertSplitDisplay reads it.
        /// </summary>
        private ViewModes _oldviewmode = ViewModes.Single;
        /// <summary>
        /// Orientation captured at the start of a split change, so the message and the mode-view
        /// lookup both use the same reading.
        /// </summary>
        private DeviceSensorOrientations _orientation = DeviceSensorOrientations.FaceDown;
        private System.Windows.Forms.Timer Open_timer;
        private System.Windows.Forms.Timer Select_timer;

        private System.Action closeAction; // Action to perform when closing

        public void ProcessSingleScreenOptionClicked()
        {
            StopCurrentTimerTick();
            // Picking the mode that is already saved skips the display work but still closes the
            // menu after the delay.
            if (ViewModes.Single != _databaseSettings.SelectedViewMode)
            {
                ProcessSingleScreenDisplay();
            }
            SelectStartCloseTimer(500);
        }
        public void ProcessSplitScreenOptionClicked()
        {
            StopCurrentTimerTick();
            if (ViewModes.Split != _databaseSettings.SelectedViewMode)
            {
                // The saved view mode is passed in before anything changes it, so it becomes the
                // old mode for the inversion check.
                ProcessSplitScreenDisplay(ViewModes.Split, _databaseSettings.SelectedViewMode);
            }
            SelectStartCloseTimer(500);
        }

        public void ProcessFlippledScreenOptionClicked()
        {
            StopCurrentTimerTick();
            if (ViewModes.SplitFlipped != _databaseSettings.SelectedViewMode)
            {
                ProcessSplitScreenDisplay(ViewModes.SplitFlipped, _databaseSettings.SelectedViewMode);
            }
            SelectStartCloseTimer(500);
        }

        public void ProcessOnLoad(Action action)
        {
            this.closeAction = action;
            OpenStartCloseTimer(5000);
        }

        /// <summary>
        /// Relies on ProcessOnLoad having stored the close callback; before that the field is null,
        /// and invoking it throws.
        /// </summary>
        public void ProcessOnClose()
        {
            this.closeAction.Invoke();
        }

        public ViewModes GetCurrentSelectedButton()
        {
            return _databaseSettings.SelectedViewMode;
        }
        /// <summary>
        /// Landscape and LandscapeFlipped get the landscape image; every other orientation,
        /// including FaceDown, falls through to the portrait image.
        /// </summary>
        public Uri GetSplitButtonIcon()
        {
            DeviceSensorOrientations orientation = DeviceEmbeddedDisplay.CurrentOrientation;

            if (orientation == DeviceSensorOrientations.Landscape || orientation == DeviceSensorOrientations.LandscapeFlipped)
            {
                return new Uri("pack://application:,,,/Resources/Landscape_split_1_2.png");
            }
            else
            {
                return new Uri("pack://application:,,,/Resources/Portrait_split_1_2.png");
            }

        }
        /// <summary>
        /// Uses the same orientation rule as GetSplitButtonIcon, with the reversed split image.
        /// </summary>
        public Uri GetFlippedSplitButtonIcon()
        {
            DeviceSensorOrientations orientation = DeviceEmbeddedDisplay.CurrentOrientation;

            if (orientation == DeviceSensorOrientations.Landscape || orientation == DeviceSensorOrientations.LandscapeFlipped)
            {
                return new Uri("pack://application:,,,/Resources/Landscape_split_2_1.png");
            }
            else
            {
                return new Uri("pack://application:,,,/Resources/Portrait_split_2_1.png");
            }

        }
        public Uri GetSingletButtonIcon()
        {
            DeviceSensorOrientations orientation = DeviceEmbeddedDisplay.CurrentOrientation;

            if (orientation == DeviceSensorOrientations.Landscape || orientation == DeviceSensorOrientations.LandscapeFlipped)
            {
                return new Uri("pack://application:,,,/Resources/Landscape_full_screen.png");
            }
            else
            {
                return new Uri("pack://application:,,,/Resources/Portrait_full_screen.png");
            }

        }
        /// <summary>
        /// Creates a new Windows Forms timer on each load; its Tick event runs on the UI thread's
        /// message loop, so the close callback runs there too.
        /// </summary>
        private void OpenStartCloseTimer(int time)
        {
            this.Open_timer = new System.Windows.Forms.Timer();
            this.Open_timer.Interval = time;

            this.Open_timer.Tick += new EventHandler(OpenTimerTick);
            this.Open_timer.Start();
        }
        private void OpenTimerTick(object sender, EventArgs e)
        {
            // Stopping and unsubscribing first makes the timer fire the close callback only once.
            // Removing a freshly created delegate works because delegates for the same method and
            // target compare equal.
            this.Open_timer.Stop();
            this.Open_timer.Tick -= new EventHandler(OpenTimerTick);
            this.closeAction.Invoke();
        }

        private void SelectStartCloseTimer(int time)
        {
            // Disposing the previous timer means repeated clicks restart the half-second delay
            // instead of queuing several close calls.
            this.Select_timer?.Dispose();
            this.Select_timer = new System.Windows.Forms.Timer();
            this.Select_timer.Interval = time;
            this.Select_timer.Tick += new EventHandler(SelectTimerTick);
            this.Select_timer.Start();
        }

        private void SelectTimerTick(object sender, EventArgs e)
        {
            this.Select_timer.Stop();
            this.Select_timer.Tick -= new EventHandler(SelectTimerTick);
            this.closeAction.Invoke();
        }

        /// <summary>
        /// Only the five-second load timer is stopped here; SelectStartCloseTimer handles a pending
        /// half-second timer from an earlier click by disposing it.
        /// </summary>
        public void StopCurrentTimerTick()
        {
            if (this.Open_timer != null)
            {
                this.Open_timer.Tick -= new EventHandler(OpenTimerTick);
                this.Open_timer.Stop();
            }

        }

        /// <summary>
        /// Returns true only when the previous mode was Split or SplitFlipped and the current mode
        /// view's enum name contains "split" in any letter case. For example, Split to SplitFlipped
        /// while a split view is shown gives true, while coming from Single always gives false. The
        /// current mode view is read before ProcessSplitScreenDisplay records the new one, so it
        /// reflects the layout on screen before the change.
        /// </summary>
        private bool IsInvertSplitDisplay()
        {
            switch (_oldviewmode)
            {
                case ViewModes.Single: return false;
                case ViewModes.Split:
                case ViewModes.SplitFlipped:
                    {
                        if (DatabaseDisplayModeView.Instance.GetCurrentModeView().ToString().ToLower().Contains("split"))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
            }
            return false;
        }

        /// <summary>
        /// The message is built before the thumbnail is disposed and before
        /// ClearStoredApplicationData runs, so it carries the app list and active app as they were
        /// when the switch began.
        /// </summary>
        private void ProcessSingleScreenDisplay()
        {
            ModelScreenMode.SetSingleScreenView();
            _databaseExternalAppDetails.SaveActiveExtApp();
            var viewmessage = GetConstructSingleScreenMessage();

            ModelUtility.DisposeThumbnail();

            ModelScreenMode.UpdateSysTrayIconDisplay();
            ViewModelDisplay.Notify(viewmessage);
            _databaseExternalAppDetails.ClearStoredApplicationData();
            ModelScreenMode.SetCurrentModeViewDisplay(ScreenModeViews.Single);

        }
        private void ProcessSplitScreenDisplay(ViewModes currentviewmode, ViewModes oldviewmode)
        {
            _orientation = DeviceEmbeddedDisplay.CurrentOrientation;
            ModelScreenMode.SetSplitScreenView(currentviewmode);
            ScreenModeViews screenmodeviewtodisplay;

            screenmodeviewtodisplay = _databaseDisplayModeView.GetCurrentModeView();
            // This must be set before DecideSplitScreenModeViewToBeChanged, because its inversion
            // check reads it.
            _oldviewmode = oldviewmode;
            _databaseExternalAppDetails.SaveActiveExtApp();
            DecideSplitScreenModeViewToBeChanged(ref screenmodeviewtodisplay);
            var viewmessage = GetConstructSplitScreenMessage(screenmodeviewtodisplay);
            ModelUtility.DisposeThumbnail();

            ModelScreenMode.UpdateSysTrayIconDisplay();
            ViewModelDisplay.Notify(viewmessage);
            ModelScreenMode.SetCurrentModeViewDisplay(screenmodeviewtodisplay);
        }
        private SPLITSCREENMESSAGE GetConstructSplitScreenMessage(ScreenModeViews screenmodeviewstodisplay)
        {
            return new SPLITSCREENMESSAGE
            {
                ScreenModeViewToDisplay = screenmodeviewstodisplay,
                DeviceOrientation = _orientation,
                SelectedViewMode = _databaseSettings.SelectedViewMode,
                NonActiveExtAppList = _databaseExternalAppDetails.GetSplitScreenNonActiveAppList(),
                ExistingSameAppArea = _databaseExternalAppDetails.ExistingSameAppArea,
                SelectedThumnailApp = _databaseExternalAppDetails.GetSelectedThumnailApp(),
                NewlyOpenApp = _databaseExternalAppDetails.GetNewlyOpenApp(),
                ActiveApp = _databaseExternalAppDetails.GetActiveExtApp(),
                ExtAppCount = _databaseExternalAppDetails.ExtAppCount
            };

        }
        private SINGLESCREENMESSAGE GetConstructSingleScreenMessage()
        {
            return new SINGLESCREENMESSAGE
            {
                ScreenModeViewToDisplay = ScreenModeViews.Single,
                ExtAppList = _databaseExternalAppDetails.GetSingleScreenAppList(),
                ActiveApp = _databaseExternalAppDetails.GetActiveExtApp()
            };
        }
        /// <summary>
        /// Both branches assign the ref parameter, so the value passed in is always replaced. When
        /// at most one non-active app remains and a newly opened app exists, the secondary-screen
        /// flag is first refreshed from the orientation, because GetScreenModeView takes that flag
        /// as input.
        /// </summary>
        private void DecideSplitScreenModeViewToBeChanged(ref ScreenModeViews screenmodeviewtodisplay)
        {
            if (_databaseExternalAppDetails.GetSplitScreenNonActiveAppList().Count <= 1 && _databaseExternalAppDetails.GetNewlyOpenApp() != null)
            {
                _databaseDeviceStatus.SetActiveExtAppInSecondaryScreen();
            }
            if (IsInvertSplitDisplay())
            {
                screenmodeviewtodisplay = _databaseDisplayModeView.GetInvertedSplitScreenDisplayMode();
                return;
            }
            screenmodeviewtodisplay = _databaseDisplayModeView.GetScreenModeView(_orientation, _databaseDeviceStatus.OSTabletModeState, _databaseDeviceStatus.DockStatus, _databaseDeviceStatus.IsDockStateChanged, _databaseDeviceStatus.IsActiveExtAppInSecondaryScreen, ModelUtility.IsShowThumbnail(), _databaseSettings.SelectedViewMode);
        }
    }
}
