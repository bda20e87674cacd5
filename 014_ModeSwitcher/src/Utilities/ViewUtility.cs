namespace ModeSwitcher.Utilities
{
    using System;
    using System.Drawing;
    using System.Windows;
    using System.Threading;
    using System.Windows.Forms;
    using ModeSwitcher.Model;

    /// <summary>
    /// This is ViewUtility class
    /// </summary>
    internal static class ViewUtility
    {
        /// <summary>
        /// This variabe contains scalling factor value
        /// </summary>
        private static double _scalingFactor = DeviceEmbeddedDisplay.DPIScalingWithoutUsingHDC;

        /// <summary>
        /// This method will retrieve displaye area of screen
        /// </summary>
        /// <returns>returns screen display area rectangle</returns>
        public static Rectangle GetRawDeviceFullScreenArea()
        {
            return DeviceEmbeddedDisplay.GetScreen().Bounds;
        }

        /// <summary>
        /// This method will retrieve working area of device screen
        /// </summary>
        /// <returns>returns screen working area rectangle</returns>
        public static Rectangle GetDeviceRawScreenWorkingArea()
        {
            return DeviceEmbeddedDisplay.GetScreen().WorkingArea;
        }

        /// <summary>
        /// This method will retrieve device display screen area after applying scale factor
        /// </summary>
        /// <returns>Returns screen are with scale factor</returns>
        public static Rectangle GetScaledDeviceScreenWorkingArea()
        {
            return ApplyScaleFactor(GetDeviceRawScreenWorkingArea());
        }

        /// <summary>
        /// This method will apply scale factore to RECT value coordinates
        /// </summary>
        /// <param name="rawrect">This param contains RECT</param>
        /// <returns>Returns RECT with multipllied/divided with device scale factor</returns>
        public static Win32.RECT ApplyScaleFactor(Win32.RECT rawrect)
        {
            int left = rawrect.left == 0 ? 0 : Convert.ToInt32(rawrect.left / _scalingFactor);
            int top = rawrect.top == 0 ? 0 : Convert.ToInt32(rawrect.top / _scalingFactor);
            int right = rawrect.right == 0 ? 0 : Convert.ToInt32(rawrect.right / _scalingFactor);
            int bottom = rawrect.bottom == 0 ? 0 : Convert.ToInt32(rawrect.bottom / _scalingFactor);

            return new Win32.RECT(left, top, right, bottom);
        }

        /// <summary>
        /// This method will apply scale factore to Rectangle value coordinates
        /// </summary>
        /// <param name="rawrect">This param contains RECT</param>
        /// <returns>Returns RECT with multipllied/divided with device scale factor</returns>
        public static Rectangle ApplyScaleFactor(Rectangle rawrect)
        {
            int left = rawrect.Left == 0 ? 0 : Convert.ToInt32(rawrect.Left / _scalingFactor);
            int top = rawrect.Top == 0 ? 0 : Convert.ToInt32(rawrect.Top / _scalingFactor);
            int width = rawrect.Width == 0 ? 0 : Convert.ToInt32(rawrect.Width / _scalingFactor);
            int height = rawrect.Height == 0 ? 0 : Convert.ToInt32(rawrect.Height / _scalingFactor);

            return new Rectangle(left, top, width, height);
        }

        /// <summary>
        /// This method will Apply Scale Factor
        /// </summary>
        /// <param name="rawpoint">This method contains point</param>
        /// <returns>Returns point</returns>
        public static System.Windows.Point ApplyScaleFactor(System.Windows.Point rawpoint)
        {
            rawpoint.X = (rawpoint.X == 0 ? 0 : Convert.ToInt32(rawpoint.X / _scalingFactor));
            rawpoint.Y = (rawpoint.Y == 0 ? 0 : Convert.ToInt32(rawpoint.Y / _scalingFactor));
            return rawpoint;
        }

        /// <summary>
        /// This method will return cursor coordinates after applying scale factor
        /// </summary>
        /// <returns>Returns cursor coordinate</returns>
        public static System.Windows.Point GetScaledCursorCoordinate()
        {
            // apply scaling factor to cursor coordinates
            return ApplyScaleFactor(GetRawCursorCoordinates());
        }

        /// <summary>
        /// This method will return raw cursor coordinates
        /// </summary>
        /// <returns>Returns cursor coordinate</returns>
        public static System.Windows.Point GetRawCursorCoordinates()
        {
            return new System.Windows.Point
            {
                X = Convert.ToInt32(System.Windows.Forms.Cursor.Position.X),
                Y = Convert.ToInt32(System.Windows.Forms.Cursor.Position.Y)
            };
        }

        /// <summary>
        /// This method will Set UI Window Area On Icon Clicked
        /// </summary>
        /// <param name="uiwindow">This param contains UI Window</param>
        /// <param name="coordinates">This param contains coordinates</param>
        public static void SetUIWindowAreaOnIconClicked(Window uiwindow, System.Windows.Point coordinates)
        {
            Rectangle desktopArea = GetScaledDeviceScreenWorkingArea();
            DeviceTaskBarLocations taskBarLocation = ComputeTaskBarLocation();
            uiwindow.Left = coordinates.X;
            uiwindow.Top = coordinates.Y;
            switch (taskBarLocation)
            {
                // if the taskbar is on the upper or bottom side
                case DeviceTaskBarLocations.TOP:
                case DeviceTaskBarLocations.BOTTOM:
                    {
                        // if the taskbar is on the bottom side
                        if (DeviceTaskBarLocations.BOTTOM == taskBarLocation)
                        {
                            // make the modeSwitcher window appear to go up
                            uiwindow.Top -= uiwindow.Height;
                        }

                        // if the modeSwitcher window reaches the end of the right
                        if ((uiwindow.Left + uiwindow.Width) > (desktopArea.X + desktopArea.Width))
                        {
                            // make the modeSwitcher window appear to go left
                            uiwindow.Left -= uiwindow.Width;
                            if (uiwindow.Left < 0)
                            {
                                uiwindow.Left += uiwindow.Width * 0.5d;
                            }
                        }
                        // if the language is set to right-to-left arabic or hebrew
                        else if (Thread.CurrentThread.CurrentUICulture.ToString().Contains("ar") ||
                            Thread.CurrentThread.CurrentUICulture.ToString().Contains("he"))
                        {
                            uiwindow.Left -= uiwindow.Width;
                            if (uiwindow.Left < 0)
                            {
                                uiwindow.Left += uiwindow.Width * 0.8d;
                            }
                        }
                    }
                    break;

                // if the taskbar is on the left or right side
                case DeviceTaskBarLocations.RIGHT:
                case DeviceTaskBarLocations.LEFT:
                {
                    // if the taskbar is on the right side
                    if (DeviceTaskBarLocations.RIGHT == taskBarLocation)
                    {
                        uiwindow.Left -= uiwindow.Width;
                    }

                    // if the modeSwitcher window reaches the bottom
                    if ((uiwindow.Top + uiwindow.Height) > (desktopArea.Y + desktopArea.Height))
                    {
                        // make the modeSwitcher window appear to go up
                        uiwindow.Top -= uiwindow.Height;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// This method will Compute TaskBar Location
        /// </summary>
        /// <returns>Returns device taskbar location values</returns>
        public static DeviceTaskBarLocations ComputeTaskBarLocation()
        {
            // actual screen area of the device
            Screen screen = DeviceEmbeddedDisplay.GetScreen();
            bool bIsAtTheEndOfLeftSide = (0 < screen.WorkingArea.Left);
            bool bIsAtTheEndOfTheTop = (0 < screen.WorkingArea.Top);

            // if the taskbar takes width from the screen
            if (screen.WorkingArea.Width != screen.Bounds.Width)
            {
                if (bIsAtTheEndOfLeftSide)
                {
                    return DeviceTaskBarLocations.LEFT;
                }
                else
                {
                    return DeviceTaskBarLocations.RIGHT;
                }
            }
            else if (bIsAtTheEndOfTheTop)
            {
                return DeviceTaskBarLocations.TOP;
            }
            else
            {
                return DeviceTaskBarLocations.BOTTOM;
            }
        }

        /// <summary>
        /// This method will return taskbar height
        /// </summary>
        /// <returns>returns taskbar height</returns>
        public static int ComputeTaskbarHeight()
        {
            return Convert.ToInt32((SystemParameters.PrimaryScreenHeight - SystemParameters.WorkArea.Height) * _scalingFactor);
        }

        /// <summary>
        /// This method will return taskbar width
        /// </summary>
        /// <returns>returns taskbar width</returns>
        public static int ComputTaskbarWidth()
        {
            if (!DeviceEmbeddedDisplay.GetScreen().Primary)
            {
                return 0;
            }

            return Convert.ToInt32((SystemParameters.PrimaryScreenWidth - SystemParameters.WorkArea.Width) * _scalingFactor);
        }

        /// <summary>
        /// This method will Apply Small App Client Area
        /// </summary>
        /// <param name="windowclientarea">This method contains window client area</param>
        /// <returns>returns known windows client area</returns>
        public static Rectangle ApplySmallAppClientArea(Rectangle windowclientarea)
        {
            int actualWidth = (int)(windowclientarea.Width * 0.35);
            int actualHeight = (int)(windowclientarea.Height * 0.35);
            int reductionX = actualWidth / 2;
            int reductionY = actualHeight / 2;

            return new Rectangle
            {
                X = windowclientarea.X + reductionX,
                Y = windowclientarea.Y + reductionY,
                Width = windowclientarea.Width - actualWidth,
                Height = windowclientarea.Height - actualHeight
            };
        }
    }
}
