/*
 * Groups the LED enums: light modes, panel layouts split into two block lists, driver state,
 * desktop modes and light indices, plus the string names of LED capabilities.
 */
namespace Evritra.Modern.Contracts.LedSet
{
    using System;

    public static class LedTypeList
    {
        /// <summary>
        /// Each mode is a separate bit, so modes can be OR-ed into one mask, e.g. Static | Breath
        /// gives 5; No_Light sits at bit 28, far from the others.
        /// </summary>
        public enum LedModeType
        {
            Static = 1,
            Flicker = 2,
            Breath = 4,
            Wave = 8,
            Music = 16,
            Spectrum=32,
            CPU_thermal=64,
            CPU_frequency =128,
            Response=256,
            Ripple=512,
            No_Light = 0x10000000
        }

        public enum PanelType
        {
            PanelCube = 0x00000001,
            PanelROW = 0x00000002,
            PanelPRC = 0x00000004,
            PanelOP = 0x00000008,
            PanelOPwithCoolerLed = 0x00000010,
            PanelCube_R = 0x00000020,
            PanelCube_L = 0x00000040,
            PanelPRCWithOPAndCooler = 0x00000080,
            PanelROWWithOPAndCooler = 0x00000100,
        }

        /// <summary>
        /// Its six values and the three of BlockIdx_2_List copy PanelType's numbers and split them
        /// without overlap, so each PanelType value falls in exactly one block list.
        /// </summary>
        public enum BlockIdx_1_List
        {
            PanelCube = 0x00000001,
            PanelROW = 0x00000002,
            PanelPRC = 0x00000004,
            PanelCube_R = 0x00000020,
            PanelPRCWithOPAndCooler = 0x00000080,
            PanelROWWithOPAndCooler = 0x00000100,
        }

        public enum BlockIdx_2_List
        {
            PanelOP = 0x00000008,
            PanelOPwithCoolerLed = 0x00000010,
            PanelCube_L = 0x00000040,
        }

        public enum LedDriver
        {
            Uninstall = 0,
            install = 1,
        }
        #region DtLedModeType

        /// <summary>
        /// Numbering starts at 1 and runs on implicitly, so Static is 4 and CPU_Frequency is 9; 0
        /// names no mode.
        /// </summary>
        public enum DtLedMode
        {
            Blink = 1,
            Breathe,
            Mix,
            Static,
            DtBeep,
            DtWave,
            NoLight,
            CPU_Thermal,
            CPU_Frequency
        }
        #endregion
        #region Dt3-level Led Simple Led Mode type(0-off,1-always,2-low,3-mid,4-high)

        public enum DtLedSimpleMode
        {
            Off = 0,
            Always,
            Level1,
            Level2,
            Level3
        }
        #endregion

        /// <summary>
        /// Both index enums start at 1, so a default of 0 matches no light.
        /// </summary>
        public enum TowerLightIdx
        {
            FrontLight = 1,
            SideLight
        }

        public enum CubeLightIdx
        {
            RightLight = 1,
            LeftLight
        }
    }

    #region Capability String
    public static class CapabilityConstString
    {
        /// <summary>
        /// PanelType and LedDriver reuse the names of the enums above as key strings.
        /// </summary>
        public const string PanelType = "PanelType";
        public const string RGBfeature = "RGBfeature";
        public const string LedType_Complex = "LedType_Complex";
        public const string LedType_simple = "LedType_simple";
        public const string LedDeviceCount = "LedDeviceCount";
        public const string BrightAdjustLevel = "BrightAdjustLevel";
        public const string LedDriver = "LedDriver";
    }
    #endregion Capability String

}
