/*
 * Holds string identifiers for a touchpad-control capability and for several button-layout and
 * precision-touchpad presence checks, as static readonly fields fixed at type initialization.
 */
namespace Evritra.Modern.Plugins.Core.PointingDeviceContracts
{
    public class CapabiltiyConstants
    {
        public static readonly string TouchpadControl = "TouchPadControl";

        public static readonly string Is5BCPPresent = "5BCP-Present";

        public static readonly string Is3Plus2BCPPresent = "3Plus2BCP-Present";

        public static readonly string Is2BCPPresent = "2BCP-Present";

        public static readonly string Is3Plus3BCPPresent = "3Plus3BCP-Present";

        public static readonly string IsPrecisionTouchPadPresent = "PrecisionTouchPad-Present";
    }
}
