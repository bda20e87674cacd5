namespace ModeSwitcher.Utilities
{
    /// <summary>
    /// SetWindowPos flags for moving an app into a monitor area.
    /// </summary>
    public static class ngMonitorMode
    {
        /// <summary>
        /// No flags: the window takes the new position and size and comes to the top.
        /// </summary>
        public const int INFLATE = 0;
    }
}
