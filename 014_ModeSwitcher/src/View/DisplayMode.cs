/*
 * Three display modes that place external application windows when a screen layout is applied.
 * Each one copies its targets from a message object in its constructor and acts on them in
 * Display(). The single-screen mode restores every non-active window to its saved state and
 * maximizes the active one. The split mode moves windows into a primary area and a secondary area.
 * The thumbnail mode fills one area with windows and opens a thumbnail window for the other. In
 * both split modes a newly opened app short-circuits the work: only that window is positioned, and
 * the base Display() call is skipped.
 */
using System;
using System.Collections.Generic;
using ModeSwitcher.Utilities;
using System.Drawing;
using ModeSwitcher.ViewModel;
using ModeSwitcher.Model;


namespace ModeSwitcher.View
{
    public class SingleScreenDisplayMode : DisplayMode
    {
        private ExternalApplication _activeApp;
        /// <summary>
        /// The constructor replaces this initializer with the message's list, so the field can end
        /// up null; Display() checks for that before iterating.
        /// </summary>
        private List<ExternalApplication> _extAppList = new List<ExternalApplication>();
        public SingleScreenDisplayMode(SINGLESCREENMESSAGE msg)
        {
            this._extAppList = msg.ExtAppList;
            this._activeApp = msg.ActiveApp;
        }
       
        /// <summary>
        /// Non-active windows are restored before the active one is maximized and brought forward,
        /// so the active app finishes on top; base.Display() runs last in both paths.
        /// </summary>
        public override void Display()
        {
            if (_extAppList == null)
            {
                base.Display();
                return;
            }
            //Restore Other App not focus window
            foreach (ExternalApplication apps in this._extAppList)
            {
                // Skipping the active app here stops RestoreSavedState from undoing its layout
                // just before MaximizeActiveApp handles it.
                if (apps.Equals(this._activeApp))
                {
                    continue;
                }
                apps.RestoreSavedState();
            }


            //Restore Active Apps
            MaximizeActiveApp();
            base.Display();
        }

        private void MaximizeActiveApp()
        {
            // An active app that is already maximized is left alone and is not brought to the
            // foreground either; a null active app makes this a no-op.
            if ((this._activeApp != null) && this._activeApp.IsMaximized == false)
            {
                // Restore comes before Maximize, so a minimized window is brought back first and
                // then maximized.
                this._activeApp.Restore();
                this._activeApp.Maximize();
                this._activeApp.SetAsForeground();
            }
        }
    }

    public class SplitScreenDisplayMode : DisplayMode
    {

        private Rectangle _primaryScreenArea;
        private Rectangle _secondaryScreenArea;
        private ExternalApplication _selectedThumbnailApp;
        private ExternalApplication _newlyOpenApp;
        private List<ExternalApplication> _nonActiveExtAppList = new List<ExternalApplication>();
        private Rectangle _newlyOpenAppScreenArea;
        private Rectangle _sameAppArea;
        /// <summary>
        /// A count above 1 makes DisplayNewlyOpenWindow pass its target area through
        /// ViewUtility.ApplySmallAppClientArea.
        /// </summary>
        private int _extAppCount;

        public SplitScreenDisplayMode(SPLITSCREENMESSAGE msg)
        {
            this._primaryScreenArea = msg.ActiveAppScreenArea;
            this._secondaryScreenArea = msg.ThumbnailScreenArea;
            this._selectedThumbnailApp = msg.SelectedThumnailApp;
            this._nonActiveExtAppList = msg.NonActiveExtAppList;
            this._newlyOpenAppScreenArea = msg.NewlyOpenAppArea;
            _sameAppArea = msg.ExistingSameAppArea;
            _newlyOpenApp = msg.NewlyOpenApp;
            _extAppCount = msg.ExtAppCount;
        }

        
        public override void Display()
        {
            // A newly opened app takes priority: no other window is moved and base.Display() is
            // not called on this path.
            if (_newlyOpenApp != null)
            {
                //handle newly launch app            
                DisplayNewlyOpenWindow();
                return;
            }
            DisplayPrimaryScreenArea();
            DisplaySecondaryScreenArea();
            base.Display();
        }

        public void DisplayNewlyOpenWindow()
        {
            // Rectangle.IsEmpty is true only when X, Y, Width and Height are all zero. Example:
            // with no new-app area and no same-app area, the primary area is used; a non-empty
            // same-app area then overrides whichever was picked.
            Rectangle newlyOpenAppWindowArea = (this._newlyOpenAppScreenArea.IsEmpty == true) ? this._primaryScreenArea : this._newlyOpenAppScreenArea;

            if (!this._sameAppArea.IsEmpty)
            {
                newlyOpenAppWindowArea = this._sameAppArea;
            }

            // Example: with _extAppCount 1 the chosen area is used as is; with 2 or more it goes
            // through the small-app adjustment first.
            if (this._extAppCount > 1)  //small Apps
            {
                //Apply padding change
                newlyOpenAppWindowArea = ViewUtility.ApplySmallAppClientArea(newlyOpenAppWindowArea);
            }
        

            //Apply position
            this._newlyOpenApp.Restore();
            // Restore runs before this call, so a minimized or maximized window can take the
            // explicit rectangle; the second argument is passed as 0 here.
            this._newlyOpenApp.SetPositionWithBorder(newlyOpenAppWindowArea, 0);
            this._newlyOpenApp.SetAsForeground();
        }

        private void DisplayPrimaryScreenArea()
        {
            // Every non-active app is placed in the same primary rectangle. A failed
            // DisplayNewArea only logs a warning, and the loop goes on to the next app.
            foreach (ExternalApplication extApp in this._nonActiveExtAppList)
            {
                extApp.SetAppNewArea(this._primaryScreenArea);
                if (!extApp.DisplayNewArea(0))
                {
                    LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.APPLICATION_ISMINIMIZED_NEED_TO_RESTORE);
                }
            }
        }

        private void DisplaySecondaryScreenArea()
        {
            // With no selected thumbnail app the secondary area is left untouched.
            if (this._selectedThumbnailApp == null)
            {
                return;
            }
            //Display selected thumbnail Area
            this._selectedThumbnailApp.SetAppNewArea(this._secondaryScreenArea);
            if (!this._selectedThumbnailApp.DisplayNewArea(0))
            {
                LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.APPLICATION_ISMINIMIZED_NEED_TO_RESTORE);
            }
        }
    }

    /// <summary>
    /// Unlike SplitScreenDisplayMode, non-active apps and the active app share one area, and the
    /// other area is given to a separate thumbnail window.
    /// </summary>
    public class SplitScreenWithThumbnailDisplayMode : DisplayMode
    {
        private Rectangle _activeAppScreenArea;
        private Rectangle _thumbnailScreenArea;
        private Rectangle _thumbnailSelectedAppArea;
        private ExternalApplication _activeApp;
        private List<ExternalApplication> _nonActiveExtAppList = new List<ExternalApplication>();
        private ExternalApplication _newlyOpenApp;
        private Rectangle _parentAppArea;

       
        public SplitScreenWithThumbnailDisplayMode(SPLITSCREENMESSAGE msg)
        {
            this._activeAppScreenArea = msg.ActiveAppScreenArea;
            this._thumbnailScreenArea = msg.ThumbnailScreenArea;
            this._thumbnailSelectedAppArea = msg.ThumbnailSelectedAppArea;
            this._nonActiveExtAppList = msg.NonActiveExtAppList;
            this._activeApp = msg.ActiveApp;
            this._newlyOpenApp = msg.NewlyOpenApp;
            this._parentAppArea = msg.ExistingSameAppArea;
        }

        public override void Display()
        {
            // The new app replaces the active app, which gets a small-app-adjusted copy of the
            // active area. Non-active apps are not rearranged, and base.Display() is skipped.
            if (_newlyOpenApp != null)
            {
                _activeApp = _newlyOpenApp;
                Rectangle activeAppArea = ViewUtility.ApplySmallAppClientArea(this._activeAppScreenArea);
                DisplayActiveScreen(activeAppArea);
                DisplayThumbnailScreen();
                return;
            } 
            // Non-active apps are arranged first and the active app last, in the same area, so
            // SetAsForeground in DisplayActiveScreen leaves the active app above them.
            ArrangeNonActiveApps();
            DisplayActiveScreen(this._activeAppScreenArea);
            DisplayThumbnailScreen();
            base.Display();
        }

        private void DisplayThumbnailScreen()
        {
            try {
                // Dispatcher.Invoke creates and shows the WPF window on the application's UI
                // thread and blocks until that is done. Any exception is logged and traced rather
                // than thrown to the caller.
                System.Windows.Application.Current.Dispatcher.Invoke(delegate {


                UIThumbnailScreen sec = new UIThumbnailScreen(this._thumbnailScreenArea, this._thumbnailSelectedAppArea);
                sec.Show();

                });
            }
            catch (Exception ex)
            {
                LogCodess.LOG_ERROR(LogCodess.ERROR_CODE.THUMBNAIL_UI_DISPATCH_FAILED);
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
           
        }

        private void DisplayActiveScreen(Rectangle screenarea)
        {
            // A null active app skips positioning and foregrounding alike.
            if (this._activeApp == null)
            {
                return;
            }

            this._activeApp.SetAppNewArea(screenarea);
            // When DisplayNewArea returns false, the warning is logged but the app is still
            // brought to the foreground.
            if (!this._activeApp.DisplayNewArea(0))
            {
                LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.APPLICATION_ISMINIMIZED_NEED_TO_RESTORE);
            }

            this._activeApp.SetAsForeground();
        }

        private void ArrangeNonActiveApps()
        {
            foreach (ExternalApplication extApp in this._nonActiveExtAppList)
            {
                //Target Area
                extApp.SetAppNewArea(this._activeAppScreenArea);

                //Display            
                if (!extApp.DisplayNewArea(0))
                {
                    LogCodess.LOG_WARNING(LogCodess.WARNING_CODE.APPLICATION_ISMINIMIZED_NEED_TO_RESTORE);
                }
            }
        }
    }
}
