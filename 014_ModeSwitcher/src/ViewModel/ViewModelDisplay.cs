/*
 * Forwards display messages to the view layer: each Notify overload builds a ViewDisplay for its
 * message type and asks it to show it. For screen-mode messages about a split view with a newly
 * opened app, it first works out which half of the screen that app should occupy from the selected
 * split mode and the device orientation, then passes the updated message on.
 */
using ModeSwitcher.Model;
using ModeSwitcher.Utilities;
using ModeSwitcher.View;
using System;
using System.Drawing;

namespace ModeSwitcher.ViewModel
{
    public class ViewModelDisplay
    {
        public ViewModelDisplay()
        {
        }

        /// <summary>
        /// Each overload creates a new ViewDisplay per call; none of them keeps any state between
        /// calls.
        /// </summary>
        public static void Notify(UISCREENMESSAGE message)
        {
            ViewDisplay viewDisplay = new ViewDisplay();
            viewDisplay.Notify(message);
        }

        public static void Notify(SINGLESCREENMESSAGE message)
        {
            ViewDisplay viewDisplay = new ViewDisplay(message);
            viewDisplay.Notify();
        }

        public static void Notify(SPLITSCREENMESSAGE message)
        {
            ViewDisplay viewDisplay = new ViewDisplay(message);
            viewDisplay.Notify();
        }

        /// <summary>
        /// Worked cases: Split with LandscapeFlipped gives the left half, Split with
        /// PortraitFlipped the top half, SplitFlipped gives the right or bottom half; any other
        /// orientation leaves an empty Rectangle.
        /// </summary>
        public static void Notify(SCREENMODEMESSAGE message)
        {
            SCREENMODEMESSAGE screenModeMessage = message;

            //user wants us to lark the app window
            if (message.ScreenModeViewToDisplay.ToString().ToLower().Contains("split") && message.SplitScreenMessage.NewlyOpenApp != null)
            {
                LarkScreenArea larkScreenArea = new LarkScreenArea();
                // Reset to an empty rectangle first, so orientations not matched below end with an
                // empty area rather than a stale one.
                screenModeMessage.SplitScreenMessage.NewlyOpenAppArea = new Rectangle();

                if (ViewModes.Split == message.SplitScreenMessage.SelectedViewMode)
                {
                    if (DeviceSensorOrientations.LandscapeFlipped == message.SplitScreenMessage.DeviceOrientation)
                    {
                        screenModeMessage.SplitScreenMessage.NewlyOpenAppArea = larkScreenArea.LeftHalfScreenArea();
                    }
                    else if (DeviceSensorOrientations.PortraitFlipped == message.SplitScreenMessage.DeviceOrientation)
                    {
                        screenModeMessage.SplitScreenMessage.NewlyOpenAppArea = larkScreenArea.TopHalfScreenArea();
                    }
                }
                else if (ViewModes.SplitFlipped == message.SplitScreenMessage.SelectedViewMode)
                {
                    if (DeviceSensorOrientations.LandscapeFlipped == message.SplitScreenMessage.DeviceOrientation)
                    {
                        screenModeMessage.SplitScreenMessage.NewlyOpenAppArea = larkScreenArea.RightHalfScreenArea();
                    }
                    else if (DeviceSensorOrientations.PortraitFlipped == message.SplitScreenMessage.DeviceOrientation)
                    {
                        screenModeMessage.SplitScreenMessage.NewlyOpenAppArea = larkScreenArea.BottomHalfScreenArea();
                    }
                }
            }

            ViewDisplay viewDisplay = new ViewDisplay(screenModeMessage);
            viewDisplay.Notify();
        }
    }
}
