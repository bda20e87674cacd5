/*
 * A singleton, created by its static constructor, that only holds a reference to the tray icon
 * view; SystemTrayIcon stays null until other code assigns it.
 */
using ModeSwitcher.View;
using System.Windows;

namespace ModeSwitcher.Model
{
    class ModeSwitcherSysTrayIcon
    {
        private static ModeSwitcherSysTrayIcon _instance = null;
        private ModeSwitcherSysTrayIcon()
        {
        }
        static ModeSwitcherSysTrayIcon()
        {
            _instance = new ModeSwitcherSysTrayIcon();
        }
        public static ModeSwitcherSysTrayIcon Instance
        {
            get { return _instance; }
        }
        public UISystemTrayIcon SystemTrayIcon { get; set; }
    }
}
