/*
 * Declares the touchpad and trackpoint operations that a pointing-device backend such as
 * SynapticsAgent exposes. Each query returns success as a bool and writes its result through a ref
 * int, and each setter takes an int status or speed. SynapticsAgent answers the Is* checks from
 * flags it sets once in its constructor, and it returns false from layout-specific members such as
 * GetTopButton on other layouts.
 */
using System;

namespace Evritra.Modern.Plugins.Core.PointingDevicesPlugin
{

    /// <summary>
    /// Available Evritra system specific touchpad/trackpoint
    /// features are listed here.
    /// </summary>
    internal interface IPointingDevice : IDisposable
    {

        /// <summary>
        /// In SynapticsAgent, true only when a button layout was detected and no precision touchpad
        /// is present.
        /// </summary>
        bool CanUseTouchPad();
        bool IsSystem5BCP();
        bool IsSystem3Plus2BCP();
        bool IsSystem2BCP();
        bool IsSystem3Plus3BCP();
        bool IsPrecisionTouchPadPresent();
        /// <summary>
        /// SynapticsAgent fills dwVersion only on success, and the version's four parts are its
        /// bytes read from high to low.
        /// </summary>
        bool GetDriverVersion(ref int dwVersion);
        bool GetTouchPad(ref int dwStatus);
        bool SetTouchPad(int dwStatus);
        bool GetTouchPadBIOSStatus(ref int dwStatus);
        /// <summary>
        /// SynapticsAgent maps speed s to the driver value s*16+112, so the range 0 to 18 becomes
        /// 112 to 400.
        /// </summary>
        bool GetTouchPadSpeed(ref int dwSpeed);
        bool SetTouchPadSpeed(int dwSpeed);
        bool GetTouchPadMaxSpeed(ref int dwSpeedMax);
        bool GetTouchPadMinSpeed(ref int dwSpeedMin);
        bool GetTopButton(ref int dwStatus);
        bool SetTopButton(int dwStatus);
        bool GetBottomButton(ref int dwStatus);
        bool SetBottomButton(int dwStatus);
        bool GetTouchPadLargeZone(ref int dwStatus);
        bool SetTouchPadLargeZone(int dwStatus);
        bool GetTrackPoint(ref int dwStatus);
        bool SetTrackPoint(int dwStatus);
        bool GetTrackPointBIOSStatus(ref int dwStatus);
        /// <summary>
        /// SynapticsAgent stores the speed inverted as 8 minus speed, so speed 8 is driver value 0.
        /// </summary>
        bool GetTrackPointSpeed(ref int dwSpeed);
        bool SetTrackPointSpeed(int dwSpeed);
        bool GetTrackPointMaxSpeed(ref int dwSpeedMax);
        bool GetTrackPointMinSpeed(ref int dwSpeedMin);
        bool GetMiddleButton(ref int dwStatus);
        bool SetMiddleButton(int dwStatus);
        bool GetMiddleButtonAction(ref int dwStatus);
        bool SetMiddleButtonAction(int dwStatus);
        bool GetTrackPointLargerZone(ref int dwStatus);
        bool SetTrackPointLargerZone(int dwStatus);
        bool GetClassicMode(ref int dwStatus);
        bool SetClassicMode(int dwStatus);
        bool GetFullMode(ref int dwStatus);
        bool SetFullMode(int dwStatus);
        bool GetClickZoneReverse(ref int dwStatus);
        bool SetClickZoneReverse(int dwStatus);
        bool ResetToDefault();
        bool LaunchAdvancedSettings();
    }
}
