namespace Evritra.Modern.Plugins.Core.PointingDeviceContracts
{
    /// <summary>
    /// Touchpad Constants
    /// </summary>
    public class TouchpadConstants
    {
        /// <summary>
        /// Indicates touchpad is available.
        /// </summary>
        public static readonly string IsTouchpadEnabledbyBIOS = "IsTouchPadEnabledbyBIOS";

        /// <summary>
        /// Touchpad Enabled
        /// </summary>
        public static readonly string TouchpadEnabled = "TouchPadEnabled";

        /// <summary>
        /// Supported Touchpad Max Speed
        /// </summary>
        public static readonly string SupportedTouchpadSpeed = "Supported-TouchPadSpeed";

        /// <summary>
        /// TouchpadSpeed
        /// </summary>
        public static readonly string TouchpadSpeed = "TouchPadSpeed";

        /// <summary>
        /// Touchpad Top Button On
        /// </summary>
        public static readonly string TouchpadTopButtonOn = "TouchPadTopButtonOn";

        /// <summary>
        /// Touchpad Bottom Button On
        /// </summary>
        public static readonly string TouchPadBottomButtonOn = "TouchPadBottomButtonOn";

        /// <summary>
        /// Touchpad Large Zone On
        /// </summary>
        public static readonly string TouchPadLargerZoneOn = "TouchPadLargerZoneOn";

        /// <summary>
        /// Touchpad Intermediate responce duration.
        /// </summary>
        public static readonly string IntermediateResponseDuration = "IntermediateResponseDuration";
    }
}
