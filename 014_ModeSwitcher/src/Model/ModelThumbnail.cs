/*
 * Handles taps on the thumbnail window. A tap is mapped onto the stored thumbnail rectangles; the
 * app whose thumbnail is hit is moved into the given display area and brought to the front, and
 * the window closes. Closing also clears the thumbnail window reference held in
 * DatabaseDeviceStatus.
 */
using ModeSwitcher.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ModeSwitcher.Model
{
    class ModelThumbnail
    {
        private DatabaseDeviceStatus _deviceStatusDatabase = DatabaseDeviceStatus.Instance;
        private DatabaseExternalAppDetails _databaseExternalAppDetails = DatabaseExternalAppDetails.Instance;
        public Action CloseAction { get; set; }
        public void ProcessOpenSelectedApp(Point point, System.Drawing.Rectangle displayarea)
        {
            if (0 >= _databaseExternalAppDetails.ThumbnailAppWindowInfoList.Count)
            {
                return;
            }
            // Scales the tap point by the stored display scaling factor before comparing it with
            // the thumbnail bounds; for example, (100, 50) at 1.5 becomes (150, 75).
            Point ThumbpointNew = new Point(
                point.X * _deviceStatusDatabase.ScalingFactor,
                point.Y * _deviceStatusDatabase.ScalingFactor);

            for (int i = 0; i < _databaseExternalAppDetails.ThumbnailAppWindowInfoList.Count; i++)
            {
                Win32.APPWINDOWINFO pwi = _databaseExternalAppDetails.ThumbnailAppWindowInfoList[i];
                if (IntPtr.Zero == pwi.thumbnail)
                    continue;
                // The bounds are strict, so a point exactly on an edge misses. Entries without a
                // thumbnail handle are skipped, and the first hit wins; if nothing is hit, the
                // window stays open.
                if (pwi.left < ThumbpointNew.X && (ThumbpointNew.X < pwi.right) && pwi.top < ThumbpointNew.Y && (ThumbpointNew.Y < pwi.bottom))
                {
                    _databaseExternalAppDetails.SetSelectedThumnailApp(pwi.source);
                    ExternalApplication extApp = new ExternalApplication(pwi.source);
                    extApp.SetAppNewArea(displayarea);
                    extApp.DisplayThumbnailSelectedApp(ngMonitorMode.INFLATE);
                    extApp.SetAsForeground();
                    _deviceStatusDatabase.SetActiveExtAppInSecondaryScreen();
                    ModeSwitcher.Model.DatabaseDisplayModeView.Instance.SetDisplayModeViewUponThumbnailSelectedItem();
                    _databaseExternalAppDetails.ThumbnailAppWindowInfoList.Clear();
                    this.CloseAction.Invoke();
                    break;
                }
            }
        }
        public void ProcessOnClose()
        {
            _deviceStatusDatabase.ThumbnaiWindowInstance = null;
            this.CloseAction.Invoke();
        }
    }
}
