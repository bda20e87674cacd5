namespace Evritra.Modern.Plugins.Core.PointingDeviceContracts
{
    /// <summary>
    /// Track Point Constants
    /// </summary>
    public class TrackPointConstants
    {
        /// <summary>
        /// Track Point is enabled by BIOS
        /// </summary>
        public static readonly string IsTrackPointEnabledByBIOS = "IsTrackPointEnabledbyBIOS";

        /// <summary>
        /// Track Point Enabled
        /// </summary>
        public static readonly string TrackPointEnabled = "TrackPointEnabled";

        /// <summary>
        /// Supported Track Point Max Speed
        /// </summary>
        public static readonly string SupportedTrackPointMaxSpeed = "Supported-TrackPointMaxSpeed";
        
        /// <summary>
        /// Track Point Speed
        /// </summary>
        public static readonly string TrackPointSpeed = "TrackPointSpeed";

        /// <summary>
        /// Track Point Middle Button On
        /// </summary>
        public static readonly string TrackPointMiddleButtonOn = "TrackPointMiddleButtonOn";

        /// <summary>
        /// Track Point Middle Button Action
        /// </summary>
        public static readonly string TrackPointMiddleButtonAction = "TrackPointMiddleButtonAction";

        /// <summary>
        /// Track Point Larger Zone On
        /// </summary>
        public static readonly string TrackPointLargerZoneOn = "TrackPointLargerZoneOn";

        /// <summary>
        /// Track Point Full Mode
        /// </summary>
        public static readonly string FullModeOn = "FullModeOn";

        /// <summary>
        /// Track Point Classic Mode
        /// </summary>
        public static readonly string ClassicModeOn = "ClassicModeOn";

        /// <summary>
        /// Track Point Reverse Click Zone
        /// </summary>
        public static readonly string ReverseClickZoneOn = "ReverseClickZoneOn";

        /// <summary>
        /// Track Point Intermediate responce duration.
        /// </summary>
        public static readonly string IntermediateResponseDuration = "IntermediateResponseDuration";
    }
}
