/*
 * Maps a snapshot of device state to a ScreenModeViews value through a fixed lookup table. The
 * state covers sensor orientation, OS tablet mode, dock state, whether a dock event triggered the
 * call, an ext-app flag, thumbnail visibility and the selected view mode. GetScreenModeView packs
 * these into a StatusKey and passes it to GetSimplifiedStatusKey, which sets the fields the
 * matching case ignores to null or to fixed values; the result is then looked up in the table, and
 * a miss falls back to the remembered current view. The single shared instance holds that current
 * view, which callers write through SetCurrentModeViewDisplay and which GetScreenModeView only
 * reads. Two smaller maps start from the stored view and give its opposite-order view or, for a
 * thumbnail view, its split view, and every step logs its inputs and results through LogCodess.
 */
using System;
using System.Collections.Generic;
using ModeSwitcher.Utilities;

namespace ModeSwitcher.Model
{
    /// <summary>
    /// Only one instance exists, reached through Instance, so every caller reads and writes the
    /// same current view.
    /// </summary>
    public class DatabaseDisplayModeView
    {
        /// <summary>
        /// Lookup key for the table, compared with default struct equality, which checks every
        /// field. A null field is not a wildcard: it matches only a table entry whose same field is
        /// also null. For that reason GetSimplifiedStatusKey must set to null exactly the fields
        /// the matching entry leaves null.
        /// </summary>
        private struct StatusKey
        {
          public DeviceSensorOrientations? DeviceOrientation;
          public OSTabletModes? OSTabletModeState;
          public DockingStates? DockStatus;
          /// <summary>
          /// True when the evaluation follows a dock or undock event. Combined with Undocked, it
          /// selects the Undocked view before orientation or view mode are considered.
          /// </summary>
          public bool? IsFromDockStatusChange;
          /// <summary>
          /// Filled from GetScreenModeView's isfromorientationflippedstate argument. In split keys,
          /// true gives the opposite pane order of false for the same orientation: Portrait with
          /// Split gives SplitBT instead of SplitTB.
          /// </summary>
          public bool? IsActiveExtAppInSecondaryScreen;
          public ViewModes? SelectedViewMode;
          /// <summary>
          /// In every thumbnail entry the ext-app flag is null, so once this is true the ext-app
          /// flag no longer affects the result.
          /// </summary>
          public bool? IsThumbnailShown;
        }

        /// <summary>
        /// Created during type initialization, before Instance is first read.
        /// </summary>
        private static DatabaseDisplayModeView _instance = new DatabaseDisplayModeView();
        /// <summary>
        /// The last view a caller stored. It is the fallback when a lookup misses and the starting
        /// point for inverting and for thumbnail-to-split conversion. GetScreenModeView never
        /// writes it.
        /// </summary>
        private ScreenModeViews _currentModeViewDisplay;

        /// <summary>
        /// Every key here must equal, field for field, a key that GetSimplifiedStatusKey can
        /// produce, or the entry can never be reached. This initializer assigns through the
        /// indexer, so a repeated key would silently replace the earlier value instead of throwing
        /// as Add would. Among the thumbnail entries, a flipped orientation yields the same view as
        /// its unflipped one: Portrait and PortraitFlipped under Split both give ThumbnailTB.
        /// </summary>
        private readonly Dictionary<StatusKey, ScreenModeViews> ScreenDisplayModeViewDictionary = new Dictionary<StatusKey, ScreenModeViews>
        {
            [key: new StatusKey {DeviceOrientation = null,
                                 OSTabletModeState = null,
                                 DockStatus = DockingStates.Docked,
                                 IsFromDockStatusChange = null,
                                 IsActiveExtAppInSecondaryScreen = null,
                                 IsThumbnailShown = null,
                                 SelectedViewMode = null}] = ScreenModeViews.Docked,

            [key: new StatusKey {DeviceOrientation = null,
                                 OSTabletModeState = null,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = true,
                                 IsActiveExtAppInSecondaryScreen = null,
                                 IsThumbnailShown = null,
                                 SelectedViewMode = null}] = ScreenModeViews.Undocked,

            [key: new StatusKey {DeviceOrientation = null,
                                 OSTabletModeState = OSTabletModes.On,
                                 DockStatus = null,
                                 IsFromDockStatusChange = null,
                                 IsActiveExtAppInSecondaryScreen = null,
                                 IsThumbnailShown = null,
                                 SelectedViewMode = null}] = ScreenModeViews.TabletMode,

            [key: new StatusKey {DeviceOrientation = null,
                                 OSTabletModeState = null,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = null,
                                 IsActiveExtAppInSecondaryScreen = null,
                                 IsThumbnailShown = null,
                                 SelectedViewMode = ViewModes.Single}] = ScreenModeViews.Single,

            // Landscape/Portrait Undocked state
            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.Portrait,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = false,
                                 IsThumbnailShown = false,
                                 SelectedViewMode = ViewModes.Split}] = ScreenModeViews.SplitTB,

            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.Landscape,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = false,
                                 IsThumbnailShown = false,
                                 SelectedViewMode = ViewModes.Split}] = ScreenModeViews.SplitLR,

            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.PortraitFlipped,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = false,
                                 IsThumbnailShown = false,
                                 SelectedViewMode = ViewModes.Split}] = ScreenModeViews.SplitBT,

            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.LandscapeFlipped,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = false,
                                 IsThumbnailShown = false,
                                 SelectedViewMode = ViewModes.Split}] = ScreenModeViews.SplitRL,

            // Landscape/Portrait Undocked + ActiveExtApp + Portrait state
            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.Portrait,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = true,
                                 IsThumbnailShown = false,
                                 SelectedViewMode = ViewModes.Split}] = ScreenModeViews.SplitBT,

            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.Landscape,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = true,
                                 IsThumbnailShown = false,
                                 SelectedViewMode = ViewModes.Split}] = ScreenModeViews.SplitRL,

            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.PortraitFlipped,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = true,
                                 IsThumbnailShown = false,
                                 SelectedViewMode = ViewModes.Split}] = ScreenModeViews.SplitTB,

            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.LandscapeFlipped,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = true,
                                 IsThumbnailShown = false,
                                 SelectedViewMode = ViewModes.Split}] = ScreenModeViews.SplitLR,

            // Landscape/Portrait Undocked + ViewModes.SpliFlipped state
            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.Portrait,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = false,
                                 IsThumbnailShown = false,
                                 SelectedViewMode = ViewModes.SplitFlipped}] = ScreenModeViews.SplitFlippedBT,

            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.Landscape,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = false,
                                 IsThumbnailShown = false,
                                 SelectedViewMode = ViewModes.SplitFlipped}] = ScreenModeViews.SplitFlippedRL,

            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.PortraitFlipped,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = false,
                                 IsThumbnailShown = false,
                                 SelectedViewMode = ViewModes.SplitFlipped}] = ScreenModeViews.SplitFlippedTB,

            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.LandscapeFlipped,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = false,
                                 IsThumbnailShown = false,
                                 SelectedViewMode = ViewModes.SplitFlipped}] = ScreenModeViews.SplitFlippedLR,

            // Landscape/Portrait Undocked + ActiveExtApp+ ViewModes.SpliFlipped state
            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.Portrait,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = true,
                                 IsThumbnailShown = false,
                                 SelectedViewMode = ViewModes.SplitFlipped}] = ScreenModeViews.SplitFlippedTB,

            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.Landscape,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = true,
                                 IsThumbnailShown = false,
                                 SelectedViewMode = ViewModes.SplitFlipped}] = ScreenModeViews.SplitFlippedLR,

            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.PortraitFlipped,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = true,
                                 IsThumbnailShown = false,
                                 SelectedViewMode = ViewModes.SplitFlipped}] = ScreenModeViews.SplitFlippedBT,

            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.LandscapeFlipped,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = true,
                                 IsThumbnailShown = false,
                                 SelectedViewMode = ViewModes.SplitFlipped}] = ScreenModeViews.SplitFlippedRL,

            // Portrait Undocked + ViewModes.Split + showThumbnail is true   
            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.Portrait,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = null,
                                 IsThumbnailShown = true,
                                 SelectedViewMode = ViewModes.Split}] = ScreenModeViews.ThumbnailTB,

            // Landscape  Undocked + ViewModes.Split + showThumbnail is true
            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.Landscape,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = null,
                                 IsThumbnailShown = true,
                                 SelectedViewMode = ViewModes.Split}] = ScreenModeViews.ThumbnailLR,

            // Portrait Flipped Undocked + ViewModes.Split + showThumbnail is true   
            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.PortraitFlipped,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = null,
                                 IsThumbnailShown = true,
                                 SelectedViewMode = ViewModes.Split}] = ScreenModeViews.ThumbnailTB,

            // Landscape Flipped Undocked + ViewModes.Split + showThumbnail is true
            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.LandscapeFlipped,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = null,
                                 IsThumbnailShown = true,
                                 SelectedViewMode = ViewModes.Split}] = ScreenModeViews.ThumbnailLR,

            // Portrait Undocked + ViewModes.SpliFlipped + showThumbnail is true
            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.Portrait,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = null,
                                 IsThumbnailShown = true,
                                 SelectedViewMode = ViewModes.SplitFlipped}] = ScreenModeViews.ThumbnailFlippedBT,

            // Landscape Undocked + ViewModes.SpliFlipped + showThumbnail is true
            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.Landscape,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = null,
                                 IsThumbnailShown = true,
                                 SelectedViewMode = ViewModes.SplitFlipped}] = ScreenModeViews.ThumbnailFlippedRL,

            // Portrait Flipped Undocked + ViewModes.SpliFlipped + showThumbnail is true
            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.PortraitFlipped,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = null,
                                 IsThumbnailShown = true,
                                 SelectedViewMode = ViewModes.SplitFlipped}] = ScreenModeViews.ThumbnailFlippedBT,

            // Landscape Flipped Undocked + ViewModes.SpliFlipped + showThumbnail is true
            [key: new StatusKey {DeviceOrientation = DeviceSensorOrientations.LandscapeFlipped,
                                 OSTabletModeState = OSTabletModes.Off,
                                 DockStatus = DockingStates.Undocked,
                                 IsFromDockStatusChange = false,
                                 IsActiveExtAppInSecondaryScreen = null,
                                 IsThumbnailShown = true,
                                 SelectedViewMode = ViewModes.SplitFlipped}] = ScreenModeViews.ThumbnailFlippedRL,
        };

        /// <summary>
        /// Pairs each split view with its opposite pane order in both directions, so inverting
        /// twice returns the starting view. Thumbnail views instead pair with the thumbnail of the
        /// other split family: ThumbnailTB with ThumbnailFlippedBT, and ThumbnailLR with
        /// ThumbnailFlippedRL. Single, Docked, Undocked and TabletMode are not listed, so they
        /// cannot be inverted.
        /// </summary>
        private readonly Dictionary<ScreenModeViews, ScreenModeViews> InvertedScreenModeView = new Dictionary<ScreenModeViews, ScreenModeViews>()
        {
            {ScreenModeViews.SplitTB, ScreenModeViews.SplitBT},
            {ScreenModeViews.SplitBT, ScreenModeViews.SplitTB},
            {ScreenModeViews.SplitRL, ScreenModeViews.SplitLR},
            {ScreenModeViews.SplitLR, ScreenModeViews.SplitRL},
            {ScreenModeViews.SplitFlippedBT, ScreenModeViews.SplitFlippedTB},
            {ScreenModeViews.SplitFlippedTB, ScreenModeViews.SplitFlippedBT},
            {ScreenModeViews.SplitFlippedRL, ScreenModeViews.SplitFlippedLR },
            {ScreenModeViews.SplitFlippedLR, ScreenModeViews.SplitFlippedRL },
            {ScreenModeViews.ThumbnailTB, ScreenModeViews.ThumbnailFlippedBT },
            {ScreenModeViews.ThumbnailLR, ScreenModeViews.ThumbnailFlippedRL },
            {ScreenModeViews.ThumbnailFlippedBT, ScreenModeViews.ThumbnailTB },
            {ScreenModeViews.ThumbnailFlippedRL, ScreenModeViews.ThumbnailLR }
        };

        /// <summary>
        /// Covers the four thumbnail views the main table can return. Each maps to the split view
        /// with the same letters and the same flipped or unflipped family: ThumbnailFlippedRL
        /// becomes SplitFlippedRL.
        /// </summary>
        private readonly Dictionary<ScreenModeViews, ScreenModeViews> ThumbnailToSplitModeView = new Dictionary<ScreenModeViews, ScreenModeViews>()
        {
            {ScreenModeViews.ThumbnailTB, ScreenModeViews.SplitTB},
            {ScreenModeViews.ThumbnailLR, ScreenModeViews.SplitLR},
            {ScreenModeViews.ThumbnailFlippedRL, ScreenModeViews.SplitFlippedRL },
            {ScreenModeViews.ThumbnailFlippedBT, ScreenModeViews.SplitFlippedBT },
        };

        /// <summary>
        /// Private, so the only instance is the one held in _instance.
        /// </summary>
        private DatabaseDisplayModeView()
        {
            // Until a caller stores another view, a lookup miss or a failed conversion yields
            // Single.
            _currentModeViewDisplay = ScreenModeViews.Single;
        }

        public static DatabaseDisplayModeView Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Returns the view for the given state but does not store it; the caller decides whether
        /// to pass the result to SetCurrentModeViewDisplay. Example: Landscape, tablet mode Off,
        /// Undocked, no dock event, ext-app flag true, no thumbnail, Split reaches the last branch
        /// of GetSimplifiedStatusKey unchanged and matches the SplitRL entry; with the flag false
        /// it matches SplitLR.
        /// </summary>
        public ScreenModeViews GetScreenModeView(DeviceSensorOrientations orientation, OSTabletModes ostablemodestate,
                                                 DockingStates dockstatus, bool isfromdockstatuschange,
                                                 bool isfromorientationflippedstate, bool ishowthumbnail, ViewModes selectedviewmode)
        {
            // The raw inputs are logged before simplification: enums as their integer values,
            // bools as 1 or 0.
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.DEVICE_ORIENTATION_VALUE, (int)orientation);
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.OS_TABLET_MODE_VALUE, (int)ostablemodestate);
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.DOCK_STATUS_VALUE, (int)dockstatus);
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.IS_FROM_DOCK_STATUS_CHANGE, isfromdockstatuschange ? 1 : 0);
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.IS_ACTIVE_EXTAPP_IN_SEC_SCREEN, isfromorientationflippedstate ? 1 : 0);
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.IS_SHOW_THUMBNAIL, ishowthumbnail ? 1 : 0);
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.SELECTED_DISPLAY_MODE, (int)selectedviewmode);

            // At this point every field holds a value; none is null yet.
            StatusKey key = new StatusKey
            {
                DeviceOrientation = orientation,
                OSTabletModeState = ostablemodestate,
                DockStatus = dockstatus,
                IsFromDockStatusChange = isfromdockstatuschange,
                IsActiveExtAppInSecondaryScreen = isfromorientationflippedstate,
                IsThumbnailShown = ishowthumbnail,
                SelectedViewMode = selectedviewmode
            };
            // Without this step, the fully filled key could match only the sixteen split entries,
            // the only ones with no null field, so the docked, undocked, tablet, single and
            // thumbnail cases would always miss.
            key = GetSimplifiedStatusKey(key);

            ScreenModeViews screenmodeview;
            // Exact-match lookup on the simplified key.
            if (ScreenDisplayModeViewDictionary.TryGetValue(key, out var value))
                screenmodeview = value;
            else
            {
                // A miss happens, for example, when the orientation or view mode has a value that
                // no key in the table uses.
                LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.CALCULATE_DISPLAY_MODE_VIEW_FAILED, 0);
                // On a miss the stored current view is returned, so a state the table does not
                // cover leaves the display as it was.
                screenmodeview = _currentModeViewDisplay;
            }

            // The chosen view is logged whether it came from the table or from the fallback.
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.CALCULATED_DISPLAY_MOVE_VIEW, (int)screenmodeview);
            return screenmodeview;
        }

        /// <summary>
        /// Works on a copy of the struct and returns it, so the caller's key changes only when the
        /// result is assigned back. The branch order sets the priority: tablet mode first, then an
        /// undock event, then docked, then Single, then thumbnail, and the split case last.
        /// </summary>
        private StatusKey GetSimplifiedStatusKey(StatusKey currentKey)
        {
            if (currentKey.OSTabletModeState == OSTabletModes.On)
            {
               // Tablet mode On takes precedence over every other input, including Docked; only
               // OSTabletModeState remains set, which matches the TabletMode entry.
               currentKey.DeviceOrientation = null;
               currentKey.OSTabletModeState = OSTabletModes.On;
               currentKey.DockStatus = null;
               currentKey.IsFromDockStatusChange = null;
               currentKey.IsActiveExtAppInSecondaryScreen = null;
               currentKey.IsThumbnailShown = null;
               currentKey.SelectedViewMode = null;
            }
            else if (currentKey.IsFromDockStatusChange == true && currentKey.DockStatus == DockingStates.Undocked)
            {
               // An undock event with Undocked reduces to just those two fields, which matches the
               // Undocked entry whatever the orientation or view mode.
               currentKey.DeviceOrientation = null;
               currentKey.OSTabletModeState = null;
               currentKey.DockStatus = DockingStates.Undocked;
               currentKey.IsFromDockStatusChange = true;
               currentKey.IsActiveExtAppInSecondaryScreen = null;
               currentKey.IsThumbnailShown = null;
               currentKey.SelectedViewMode = null;
            }
            else if (currentKey.DockStatus == DockingStates.Docked)
            {
               // Docked is reached only when tablet mode is not On. IsFromDockStatusChange is
               // dropped, so Docked gives the Docked view with or without a dock event.
               currentKey.DeviceOrientation = null;
               currentKey.OSTabletModeState = null;
               currentKey.DockStatus = DockingStates.Docked;
               currentKey.IsFromDockStatusChange = null;
               currentKey.IsActiveExtAppInSecondaryScreen = null;
               currentKey.IsThumbnailShown = null;
               currentKey.SelectedViewMode = null;
            }
            else if (currentKey.SelectedViewMode == ViewModes.Single)
            {
               // Reached when not docked and not following an undock event; the dock state is
               // written as Undocked, so Single matches the Single entry whatever the orientation.
               currentKey.DeviceOrientation = null;
               currentKey.OSTabletModeState = null;
               currentKey.DockStatus = DockingStates.Undocked;
               currentKey.IsFromDockStatusChange = null;
               currentKey.IsActiveExtAppInSecondaryScreen = null;
               currentKey.IsThumbnailShown = null;
               currentKey.SelectedViewMode = ViewModes.Single;
            }
            else if (currentKey.IsThumbnailShown == true)
            {
               // Orientation and SelectedViewMode are kept, and the ext-app flag is set to null
               // because thumbnail entries leave it null. Example: LandscapeFlipped with
               // SplitFlipped matches ThumbnailFlippedRL.
               currentKey.OSTabletModeState = OSTabletModes.Off;
               currentKey.DockStatus = DockingStates.Undocked;
               currentKey.IsFromDockStatusChange = false;
               currentKey.IsActiveExtAppInSecondaryScreen = null;
               currentKey.IsThumbnailShown = true;
            }
            else
            {
               // Keeps orientation, ext-app flag and view mode; the remaining fields are forced to
               // the values every split entry carries. The lookup still misses if the view mode is
               // neither Split nor SplitFlipped.
               currentKey.OSTabletModeState = OSTabletModes.Off;
               currentKey.DockStatus = DockingStates.Undocked;
               currentKey.IsFromDockStatusChange = false;
               currentKey.IsThumbnailShown = false;
            }

            // Logs the simplified key, writing 255 for a null field; the cast makes both sides of
            // ?? the same enum type.
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.UPDATED_KEY_DEVICE_ORIENTATION_VALUE, (int)(currentKey.DeviceOrientation ?? (DeviceSensorOrientations)255));
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.UPDATED_KEY_OS_TABLET_MODE_VALUE, (int)(currentKey.OSTabletModeState ?? (OSTabletModes)255));
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.UPDATED_KEY_DOCK_STATUS_VALUE, (int)(currentKey.DockStatus ?? (DockingStates)255));
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.UPDATED_KEY_IS_FROM_DOCK_STATUS_CHANGE, currentKey.IsFromDockStatusChange.HasValue ? (currentKey.IsFromDockStatusChange == true ? 1 : 0) : 255);
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.UPDATED_KEY_IS_ACTIVE_EXTAPP_IN_SEC_SCREEN, currentKey.IsActiveExtAppInSecondaryScreen.HasValue ? (currentKey.IsActiveExtAppInSecondaryScreen == true ? 1 : 0) : 255);
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.UPDATED_KEY_IS_SHOW_THUMBNAIL, currentKey.IsThumbnailShown.HasValue ? (currentKey.IsThumbnailShown == true ? 1 : 0) : 255);
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.UPDATED_KEY_SELECTED_DISPLAY_MODE, (int)(currentKey.SelectedViewMode ?? (ViewModes)255));

            // The returned key is assigned back over the caller's key.
            return currentKey;
        }

        /// <summary>
        /// Read only; the value is logged as the previous view.
        /// </summary>
        public ScreenModeViews GetCurrentModeView()
        {
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.PREVIOUS_DISPLAY_MOVE_VIEW, (int)_currentModeViewDisplay);
            return _currentModeViewDisplay;
        }

        /// <summary>
        /// Stores whatever value it is given; this and SetDisplayModeViewUponThumbnailSelectedItem
        /// are the only places the current view changes.
        /// </summary>
        public void SetCurrentModeViewDisplay(ScreenModeViews displaymodeview)
        {
            _currentModeViewDisplay = displaymodeview;
        }

        /// <summary>
        /// Replaces a stored thumbnail view with its split view, for example ThumbnailLR becomes
        /// SplitLR. Unlike GetInvertedSplitScreenDisplayMode, it stores the result instead of
        /// returning it.
        /// </summary>
        public void SetDisplayModeViewUponThumbnailSelectedItem()
        {
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.PREVIOUS_DISPLAY_MOVE_VIEW, (int)_currentModeViewDisplay);
            // Any view that is not a thumbnail view is missing from the map.
            if (!ThumbnailToSplitModeView.TryGetValue(_currentModeViewDisplay, out var result))
            {
                LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.THUMBNAIL_SET_DISPLAY_MODE_VIEW_FAILED, (int)_currentModeViewDisplay);
                // On a miss a warning is logged and the stored view is kept as it is.
                result = _currentModeViewDisplay;
            }
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.THUMBNAIL_SET_DISPLAY_MOVE_VIEW, (int)result);
            // Written even on a miss, in which case the value does not change.
            _currentModeViewDisplay = result;
        }

        /// <summary>
        /// Returns the opposite view without storing it; the caller must pass the result to
        /// SetCurrentModeViewDisplay to make it current. Example: with SplitLR stored it returns
        /// SplitRL, and with ThumbnailTB stored it returns ThumbnailFlippedBT.
        /// </summary>
        public ScreenModeViews GetInvertedSplitScreenDisplayMode()
        {
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.PREVIOUS_DISPLAY_MOVE_VIEW, (int)_currentModeViewDisplay);
            // Only the split and thumbnail views listed in InvertedScreenModeView can be found
            // here.
            if (!InvertedScreenModeView.TryGetValue(_currentModeViewDisplay, out var result))
            {
                LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.INVERTING_DISPLAY_MODE_VIEW_FAILED, (int)_currentModeViewDisplay);
                // For any other view a warning is logged and the stored view itself is returned.
                result = _currentModeViewDisplay;
            }

            // The result is logged whether it was inverted or left as it was.
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.INVERTED_DISPLAY_MOVE_VIEW, (int)result);
            return result;
        }
    }
}
