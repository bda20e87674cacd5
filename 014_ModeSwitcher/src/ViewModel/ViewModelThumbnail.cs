/*
 * Shows live DWM thumbnails of inactive split-screen apps inside the thumbnail window, unless the
 * device is docked, in which case the window is closed at once. On load, the window's size and
 * position are converted to pixels, a DWM thumbnail is registered for each eligible app and stored
 * in the shared thumbnail list, and a bin packer lays them out. If any box is left without a
 * position, the packing area is widened, then heightened, then the thumbnails are scaled down, and
 * packing is retried. Placed thumbnails get their DWM destination rectangle, and a transparent
 * focusable label is added to the canvas over each one.
 */
using ModeSwitcher.Commands;
using ModeSwitcher.Model;
using ModeSwitcher.Utilities;
using static ModeSwitcher.Utilities.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Brushes = System.Windows.Media.Brushes;

namespace ModeSwitcher.ViewModel
{
    internal class ViewModelThumbnail
    {
        private ModelThumbnail _thumbnailModel = null;
        /// <summary>
        /// Shared singleton stores; the thumbnail list lives in the app-details store, not in this
        /// class.
        /// </summary>
        private DatabaseDeviceStatus _deviceStatusDatabase = DatabaseDeviceStatus.Instance;
        private DatabaseExternalAppDetails _databaseExternalAppDetails = DatabaseExternalAppDetails.Instance;

        /// <summary>
        /// Lets InitThumbnailParams compute the margins once per instance, even if LoadThumbnail
        /// runs again with a different window size.
        /// </summary>
        private bool isThumbnailParamsInitialized = false;
        private Rectangle _thumbnailWindowArea = new Rectangle();
        private IntPtr _ThumbnailWindowHandle = IntPtr.Zero;
        private int _thumbnailAreaLeftMargin = 0;
        private int _thumbnailAreaTopMargin = 0;
        /// <summary>
        /// Fixed thumbnail layout sizes in pixels: a 450 by 450 slot, with 50 between neighbouring
        /// slots.
        /// </summary>
        private int _thumbnailVisibleMargin = 30;
        private readonly int _thumbnailInterval = 50;
        private readonly int _thumbnailWidth = 450;
        private readonly int _thumbnailHeight = 450;
        private Canvas _ownerMainCanvas = null;
        public UIICommand _openSelectedApp
        {
            get;
            private set;
        }

        public UIICommand _onLoad
        {
            get;
            private set;
        }

        public UIICommand _onClose
        {
            get;
            private set;
        }

        public ViewModelThumbnail()
        {
            _thumbnailModel = new ModelThumbnail();
            _openSelectedApp = new UIICommand(_thumbnailModel.ProcessOpenSelectedApp);
            _onLoad = new UIICommand(LoadThumbnail);
            _onClose = new UIICommand(_thumbnailModel.ProcessOnClose);
        }

        private void LoadThumbnail(Window thumbnailwindow, Canvas maincanvas, IntPtr hWnd, Action action)
        {
            // When docked the window is closed and nothing is registered or drawn.
            if (DockingStates.Docked == _deviceStatusDatabase.DockStatus)
            {
                thumbnailwindow.Close();
                return;
            }

            // Window metrics are in WPF units and are multiplied by the scaling factor to get
            // pixels; with factor 1.5 a width of 1280 becomes 1920.
            var factorValue = DeviceEmbeddedDisplay.DPIScalingWithoutUsingHDC;
            _ownerMainCanvas = maincanvas;
            _thumbnailWindowArea.X = Convert.ToInt32(thumbnailwindow.Left * factorValue);
            _thumbnailWindowArea.Y = Convert.ToInt32(thumbnailwindow.Top * factorValue);
            _thumbnailWindowArea.Width = Convert.ToInt32(thumbnailwindow.Width * factorValue);
            _thumbnailWindowArea.Height = Convert.ToInt32(thumbnailwindow.Height * factorValue);
            _ThumbnailWindowHandle = hWnd;
            // The close delegate goes to the model, which handles the open and close commands.
            _thumbnailModel.CloseAction = action;
            _databaseExternalAppDetails.ThumbnailAppWindowInfoList.Clear();
            InitThumbnailParams();
            DrawThumbnails();
        }

        private void InitThumbnailParams()
        {
            if (isThumbnailParamsInitialized == false)
            {
                // Counts how many 500-pixel slots fit across and centres them; a 1920-wide area
                // gives 3 slots and a left margin of (1920 - (1350 + 100)) / 2 = 235.
                int thumbnailCount = (Convert.ToInt32(_thumbnailWindowArea.Width)) / (_thumbnailWidth + _thumbnailInterval);
                _thumbnailAreaLeftMargin = (Convert.ToInt32(_thumbnailWindowArea.Width) - (_thumbnailWidth * thumbnailCount + _thumbnailInterval * (thumbnailCount - 1))) / 2;
                // Landscape uses a sixth and a seventh of the height (1080 gives 180 and 154);
                // other orientations use a seventh and an eighth (154 and 135).
                if (DeviceSensorOrientations.Landscape == DeviceEmbeddedDisplay.CurrentOrientation)
                {
                    _thumbnailAreaTopMargin = (Convert.ToInt32(_thumbnailWindowArea.Height)) / 6;
                    _thumbnailVisibleMargin = (Convert.ToInt32(_thumbnailWindowArea.Height)) / 7;
                }
                else
                {
                    _thumbnailAreaTopMargin = (Convert.ToInt32(_thumbnailWindowArea.Height)) / 7;
                    _thumbnailVisibleMargin = (Convert.ToInt32(_thumbnailWindowArea.Height)) / 8;
                }

                isThumbnailParamsInitialized = true;
            }
        }

        private void DrawThumbnails()
        {
            // Any thumbnails still in the list are unregistered with DWM before the list is
            // cleared, so their handles are released before new ones are registered.
            if (0 < _databaseExternalAppDetails.ThumbnailAppWindowInfoList.Count)
            {
                for (int i = 0; i < _databaseExternalAppDetails.ThumbnailAppWindowInfoList.Count; i++)
                {
                    if (_databaseExternalAppDetails.ThumbnailAppWindowInfoList[i].thumbnail != System.IntPtr.Zero)
                    {
                        NativeMethods.DwmUnregisterThumbnail(_databaseExternalAppDetails.ThumbnailAppWindowInfoList[i].thumbnail);
                    }
                }

                _databaseExternalAppDetails.ThumbnailAppWindowInfoList.Clear();
            }

            PopulateAppWindowInfoList();

            // Offsets that place the packing area within the window; for 1920x1080 they are X 725
            // and Y 305, and they shrink as the area grows so it stays centred.
            int reducer_Y = ((Convert.ToInt32(_thumbnailWindowArea.Height) - _thumbnailHeight) - 20) / 2; //Device-specific - Adjusted thumbnail height
            int reducer_X = ((Convert.ToInt32(_thumbnailWindowArea.Width) - _thumbnailWidth) - 20) / 2;  //Device-specific - Adjusted thumbnail width
            // The root node starts at 450 + 60 / 2 = 480 in both directions; scaleup is a
            // percentage applied to every window size.
            int gap = 60;
            int selectedThumb_width = _thumbnailHeight + gap / 2;
            int selectedThumb_height = _thumbnailWidth + gap / 2;
            int scaleup = 100;
            int incResizeRect = 100;
            int incScaleup = 20;

            DsProtoBinPack packer = null;
            bool result = false;
            // Each pass builds a new packer from the current scale and gap, so a retry never
            // reuses positions from an earlier pass.
            do
            {
                packer = new DsProtoBinPack();

                for (int i = 0; i < _databaseExternalAppDetails.ThumbnailAppWindowInfoList.Count; i++)
                {
                    APPWINDOWINFO tempItem = _databaseExternalAppDetails.ThumbnailAppWindowInfoList[i];
                    // Each box is the scaled window size plus the gap; a 400x450 entry at scale
                    // 100 gives a box 460 wide and 510 tall.
                    int bounds_height = ((_databaseExternalAppDetails.ThumbnailAppWindowInfoList[i].bottom - _databaseExternalAppDetails.ThumbnailAppWindowInfoList[i].top) * scaleup / 100) + gap;
                    int bounds_width = ((_databaseExternalAppDetails.ThumbnailAppWindowInfoList[i].right - _databaseExternalAppDetails.ThumbnailAppWindowInfoList[i].left) * scaleup / 100) + gap;
                    DsProtoBinPack.Box tempBox = new DsProtoBinPack.Box() { height = bounds_height, width = bounds_width, hwnd = _databaseExternalAppDetails.ThumbnailAppWindowInfoList[i].thumbnail };
                    packer._boxes.Add(tempBox);
                }
                packer.rootNode = new DsProtoBinPack.Node() { height = selectedThumb_width, width = selectedThumb_height };
                packer.Pack();
                int noFitAreaBox = 0;
                foreach (DsProtoBinPack.Box box in packer._boxes)
                {
                    if (box.position == null)
                        noFitAreaBox++;
                }

                // Growth order: first widen by 200 (moving the X offset left by 100) while the
                // width is at most the area width minus 200; once past that, heighten by 40 (Y
                // offset up by 20) while the height is at most the area height minus 200; after
                // that, scale down.
                if (noFitAreaBox > 0)
                {
                    if (selectedThumb_height <= Convert.ToInt32(_thumbnailWindowArea.Width) - 200)
                    {
                        reducer_X = reducer_X - incResizeRect;
                        selectedThumb_height = selectedThumb_height + 2 * incResizeRect;
                    }
                    else
                    {
                        if (selectedThumb_width > Convert.ToInt32(_thumbnailWindowArea.Height) - 200)
                        {
                            // Scale drops 10 points per pass and the gap is recomputed from the
                            // current gap, so it shrinks cumulatively: 60 becomes 54 at 90, then
                            // 43 at 80.
                            scaleup = scaleup - 10;
                            gap = gap * scaleup / 100;
                        }
                        else
                        {
                            reducer_Y = reducer_Y - incScaleup;
                            selectedThumb_width = selectedThumb_width + 2 * incScaleup;
                        }
                    }
                }
                else
                    result = true;
            } while (!result);

            // Entries whose box has no position keep their earlier coordinates but still get a DWM
            // update.
            for (int i = 0; i < _databaseExternalAppDetails.ThumbnailAppWindowInfoList.Count; i++)
            {
                APPWINDOWINFO tempdata = _databaseExternalAppDetails.ThumbnailAppWindowInfoList[i];
                foreach (DsProtoBinPack.Box box in packer._boxes)
                {
                    if (box.hwnd == tempdata.thumbnail && box.position != null)
                    {
                        // The drawn size excludes the gap; half the gap is added to the box
                        // position, so box x 0, gap 60 and X offset 725 give left 755.
                        int oldwidth = (_databaseExternalAppDetails.ThumbnailAppWindowInfoList[i].right - _databaseExternalAppDetails.ThumbnailAppWindowInfoList[i].left) * scaleup / 100;
                        int oldheight = (_databaseExternalAppDetails.ThumbnailAppWindowInfoList[i].bottom - _databaseExternalAppDetails.ThumbnailAppWindowInfoList[i].top) * scaleup / 100;
                        tempdata.left = (box.position.pos_x + gap / 2) + reducer_X;
                        tempdata.top = (box.position.pos_y + gap / 2) + reducer_Y;
                        tempdata.right = tempdata.left + oldwidth;
                        tempdata.bottom = tempdata.top + oldheight;

                        CreateThumbnailLabel(oldwidth, oldheight, tempdata.left, tempdata.top, _databaseExternalAppDetails.ThumbnailAppWindowInfoList.Count, tempdata.AppName);
                    }
                }

                // The destination rectangle tells DWM where to draw the thumbnail inside the
                // destination window, and the updated entry is written back into the list.
                ThumbnailProperties tempThumbnail = new ThumbnailProperties()
                {
                    Flags = ThumbnailFlags.RectDestination,
                    Visible = true
                };
                tempThumbnail.Destination.left = tempdata.left;
                tempThumbnail.Destination.top = tempdata.top;
                tempThumbnail.Destination.bottom = tempdata.bottom;
                tempThumbnail.Destination.right = tempdata.right;
                NativeMethods.DwmUpdateThumbnailProperties(tempdata.thumbnail, ref tempThumbnail);
                _databaseExternalAppDetails.ThumbnailAppWindowInfoList[i] = tempdata;
            }
        }

        private void PopulateAppWindowInfoList()
        {
            // Apps never focused since launch and the currently active app are skipped, so only
            // inactive apps that have been used get thumbnails.
            List<ExternalApplication> extAppList = _databaseExternalAppDetails.GetSplitScreenNonActiveAppList().ToList();

            foreach (ExternalApplication item in extAppList)
            {
                if (false == item.IsLaunchedNeverFocusedYet && false == item.Equals(_databaseExternalAppDetails.GetActiveExtApp()))
                {
                    ThumbnailWindowsSub(item.HWNDForThumbnailProcessingOnly, item.GetProcessName());
                }
            }
        }

        private void ThumbnailWindowsSub(IntPtr hWnd, string processName)
        {
            IntPtr t;

            // A nonzero DWM result skips the window entirely, so it gets no list entry and no
            // label.
            DWMResult dwm = NativeMethods.DwmRegisterThumbnail(_ThumbnailWindowHandle, hWnd, out t);
            
            if (dwm != 0)
            {
                return;
            }

            APPWINDOWINFO newWindowItem = new APPWINDOWINFO
            {
                source = hWnd,
                destination = _ThumbnailWindowHandle,
                AppName = processName,
                frame = null,
            };

            //Chrome is reporting an incorrect window bounds so based workaround logic on its width in relation to the height of a vertically maximized window
            int nd = 977;
            // Fixed starting rectangle scaled to the thumbnail height: 1097 / 450 is about 2.438,
            // and 977 divided by that truncates to 400, giving left 25, right 425, top 0, bottom
            // 450.
            float divfactor = (float)1097 / (float)_thumbnailHeight;
            nd = (int)((float)(nd / divfactor));
            newWindowItem.left = (_thumbnailWidth / 2 - nd / 2);
            newWindowItem.top = 0;
            newWindowItem.right = (_thumbnailWidth / 2 + nd / 2);
            newWindowItem.bottom = _thumbnailHeight;
            newWindowItem.thumbnail = t;
            _databaseExternalAppDetails.ThumbnailAppWindowInfoList.Add(newWindowItem);
        }

        /// <summary>
        /// Label size is a share of the thumbnail size that grows slightly with the thumbnail
        /// count; in landscape or flipped portrait, 5 thumbnails give 71%, so width 400 becomes
        /// 284.
        /// </summary>
        private void CreateThumbnailLabel(int width, int height, int left, int top, int count, string appName)
        {
            double temp_height = 0, temp_width = 0;
            Label thumbNailLabel = null;
            DeviceSensorOrientations orientation = DeviceEmbeddedDisplay.CurrentOrientation;

            if (DeviceSensorOrientations.Landscape == orientation || DeviceSensorOrientations.PortraitFlipped == orientation)
            {
                if (count < 4)
                {
                    temp_width = width * .70;
                    temp_height = height * .70;
                }
                else if (count >= 4 && count < 9)
                {
                    temp_width = width * .71;
                    temp_height = height * .71;
                }
                else if (count >= 9 && count < 11)
                {
                    temp_width = width * .72;
                    temp_height = height * .72;
                }
                else if (count >= 11 && count < 22)
                {
                    temp_width = width * .73;
                    temp_height = height * .73;
                }
                else if (count >= 22)
                {
                    temp_width = width * .74;
                    temp_height = height * .74;
                }

                // Foreground and background are transparent, so the label draws nothing visible,
                // yet it can still take keyboard focus and tab stops.
                thumbNailLabel = new Label()
                {
                    Content = appName,
                    Opacity = .6,
                    Foreground = Brushes.Transparent,
                    Background = Brushes.Transparent,
                    Focusable = true,
                    IsTabStop = true,
                    Height = temp_height,
                    Width = temp_width,
                    Visibility = Visibility.Visible,
                };

                // Canvas position is the pixel offset minus 10, divided by 1.5; left 310 becomes
                // 200.
                Canvas.SetLeft(thumbNailLabel, (left - 10) / 1.5);
                Canvas.SetTop(thumbNailLabel, (top - 10) / 1.5);
            }
            else
            {
                // Other orientations use slightly different count bands and shares, and height is
                // 69% when there are fewer than 3 thumbnails.
                if (count < 3)
                {
                    temp_width = width * .70;
                    temp_height = height * .69;
                }
                else if (count >= 3 && count < 7)
                {
                    temp_width = width * .70;
                    temp_height = height * .70;
                }
                else if (count >= 7 && count < 21)
                {
                    temp_width = width * .71;
                    temp_height = height * .71;
                }
                else if (count >= 21)
                {
                    temp_width = width * .72;
                    temp_height = height * .72;
                }

                thumbNailLabel = new Label()
                {
                    Content = appName,
                    Opacity = .6,
                    Foreground = Brushes.Transparent,
                    Background = Brushes.Transparent,
                    Focusable = true,
                    IsTabStop = true,
                    Height = temp_height,
                    Width = temp_width,
                    Visibility = Visibility.Visible,
                };

                // Same mapping with an offset of 8 instead of 10; left 308 becomes 200.
                Canvas.SetLeft(thumbNailLabel, (left - 8) / 1.5);
                Canvas.SetTop(thumbNailLabel, (top - 8) / 1.5);
            }

            // Labels are added to the canvas passed to LoadThumbnail; nothing here removes earlier
            // ones.
            _ownerMainCanvas.Children.Add(thumbNailLabel);
        }
    }
}
