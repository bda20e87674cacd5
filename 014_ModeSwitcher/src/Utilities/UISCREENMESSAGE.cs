/*
 * Carries which mode-switcher window to show and whether a tray icon click triggered it.
 */
using ModeSwitcher.Utilities;

namespace ModeSwitcher.Utilities
{
    public struct UISCREENMESSAGE
    {
        public ModeSwitcherWindows MSWindowToDisplay;
        public bool isSysTrayIconClicked;

    }
}
