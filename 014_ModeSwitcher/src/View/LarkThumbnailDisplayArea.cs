/*
 * Computes the four half-screen rectangles used for the thumbnail layout, each trimmed so it keeps
 * clear of the taskbar. Every method reads the raw, unscaled device full-screen area and the
 * taskbar's edge and size from ViewUtility, then halves the screen by integer division. It shifts
 * or shrinks only for the taskbar edges its switch handles. The arithmetic matches the half-screen
 * methods of LarkScreenArea, but this class does not override DockScreenArea.
 */
using System.Drawing;
using ModeSwitcher.Utilities;


namespace ModeSwitcher.View
{
    public class LarkThumbnailDisplayArea : ScreenArea
    {
        
        /// <summary>
        /// Example on a 1366×768 screen: the half is 683 wide. A LEFT taskbar 40 wide gives X=40
        /// and Width=643. A BOTTOM taskbar 40 high gives Height=728. A RIGHT taskbar leaves this
        /// half unchanged.
        /// </summary>
        public override Rectangle LeftHalfScreenArea()
        {
            Rectangle FullScreenArea = ViewUtility.GetRawDeviceFullScreenArea(); //No Scaling condition
            DeviceTaskBarLocations TaskBarLocation = ViewUtility.ComputeTaskBarLocation();
            int TaskBarHeight = ViewUtility.ComputeTaskbarHeight();
            int TaskBarWidth = ViewUtility.ComputTaskbarWidth();

            Rectangle LeftHalfScreenArea = new Rectangle()
            {
                X = FullScreenArea.X,
                Y = FullScreenArea.Y,
                Width = FullScreenArea.Width / 2,
                Height = FullScreenArea.Height
            };

            switch (TaskBarLocation)
            {
                case DeviceTaskBarLocations.TOP:
                    LeftHalfScreenArea.Y = TaskBarHeight;
                    LeftHalfScreenArea.Height -= TaskBarHeight;
                    break;
                case DeviceTaskBarLocations.LEFT:
                case DeviceTaskBarLocations.RIGHT:
                    if (TaskBarLocation == DeviceTaskBarLocations.LEFT)
                    {
                        LeftHalfScreenArea.X = TaskBarWidth;
                        LeftHalfScreenArea.Width -= TaskBarWidth;
                    }
                    break;

                case DeviceTaskBarLocations.BOTTOM:
                    LeftHalfScreenArea.Height -= TaskBarHeight;
                    break;

            }
            return LeftHalfScreenArea;
        }

        
        /// <summary>
        /// X comes from half the width, so on 1366×768 the half starts at X=683 with Width 683. A
        /// RIGHT taskbar 40 wide trims Width to 643. A TOP taskbar 40 high gives Y=40 and
        /// Height=728. A LEFT taskbar changes nothing.
        /// </summary>
        public override Rectangle RightHalfScreenArea()
        {
            Rectangle FullScreenArea = ViewUtility.GetRawDeviceFullScreenArea(); //No Scaling condition
            DeviceTaskBarLocations TaskBarLocation = ViewUtility.ComputeTaskBarLocation();
            int TaskBarHeight = ViewUtility.ComputeTaskbarHeight();
            int TaskBarWidth = ViewUtility.ComputTaskbarWidth();

            Rectangle RightHalfScreenArea = new Rectangle()
            {
                X = FullScreenArea.Width / 2,
                Y = FullScreenArea.Y,
                Width = FullScreenArea.Width / 2,
                Height = FullScreenArea.Height
            };

            switch (TaskBarLocation)
            {
                case DeviceTaskBarLocations.TOP:
                    RightHalfScreenArea.Y = TaskBarHeight;
                    RightHalfScreenArea.Height -= TaskBarHeight;
                    break;
                case DeviceTaskBarLocations.LEFT:
                case DeviceTaskBarLocations.RIGHT:
                    if (TaskBarLocation == DeviceTaskBarLocations.RIGHT)
                    {
                        RightHalfScreenArea.Width -= TaskBarWidth;
                    }
                    break;
                case DeviceTaskBarLocations.BOTTOM:
                    RightHalfScreenArea.Height -= TaskBarHeight;
                    break;

            }
            return RightHalfScreenArea;
        }

        /// <summary>
        /// Example on 1366×768: the half is 384 high. A TOP taskbar 40 high gives Y=40 and
        /// Height=344. A LEFT taskbar 40 wide gives X=40 and Width=1326. A BOTTOM edge has no case,
        /// so the rectangle is returned unchanged.
        /// </summary>
        public override Rectangle TopHalfScreenArea()
        {
            Rectangle FullScreenArea = ViewUtility.GetRawDeviceFullScreenArea(); //No Scaling condition
            DeviceTaskBarLocations TaskBarLocation = ViewUtility.ComputeTaskBarLocation();
            int TaskBarHeight = ViewUtility.ComputeTaskbarHeight();
            int TaskBarWidth = ViewUtility.ComputTaskbarWidth();

            Rectangle TopHalfScreenArea = new Rectangle()
            {
                X = FullScreenArea.X,
                Y = FullScreenArea.Y,
                Width = FullScreenArea.Width,
                Height = FullScreenArea.Height / 2
            };



            switch (TaskBarLocation)
            {
                case DeviceTaskBarLocations.TOP:
                    TopHalfScreenArea.Y = TaskBarHeight;
                    TopHalfScreenArea.Height -= TaskBarHeight; ;
                    break;
                case DeviceTaskBarLocations.LEFT:
                case DeviceTaskBarLocations.RIGHT:
                    if (TaskBarLocation == DeviceTaskBarLocations.LEFT)
                    {
                        TopHalfScreenArea.X = TaskBarWidth;
                    }
                    TopHalfScreenArea.Width -= TaskBarWidth;
                    break;
            }
            return TopHalfScreenArea;
        }

        /// <summary>
        /// Y starts at half the height, 384 on a 768-high screen, and a TOP taskbar changes
        /// nothing. A BOTTOM taskbar 40 high trims Height to 344. A LEFT or RIGHT taskbar 40 wide
        /// cuts Width to 1326, and a LEFT one also sets X=40.
        /// </summary>
        public override Rectangle BottomHalfScreenArea()
        {
            Rectangle FullScreenArea = ViewUtility.GetRawDeviceFullScreenArea(); //No Scaling condition
            DeviceTaskBarLocations TaskBarLocation = ViewUtility.ComputeTaskBarLocation();
            int TaskBarHeight = ViewUtility.ComputeTaskbarHeight();
            int TaskBarWidth = ViewUtility.ComputTaskbarWidth();
            Rectangle BottomHalfScreenArea = new Rectangle()
            {
                X = FullScreenArea.X,
                Y = FullScreenArea.Height / 2,
                Width = FullScreenArea.Width,
                Height = FullScreenArea.Height / 2
            };
            switch (TaskBarLocation)
            {
                case DeviceTaskBarLocations.TOP:
                    break;
                case DeviceTaskBarLocations.LEFT:
                case DeviceTaskBarLocations.RIGHT:
                    if (TaskBarLocation == DeviceTaskBarLocations.LEFT)
                    {
                        BottomHalfScreenArea.X = TaskBarWidth;
                    }
                    BottomHalfScreenArea.Width -= TaskBarWidth;
                    break;

                case DeviceTaskBarLocations.BOTTOM:
                    BottomHalfScreenArea.Height -= TaskBarHeight;
                    break;
            }
            return BottomHalfScreenArea;
        }
    }
}
