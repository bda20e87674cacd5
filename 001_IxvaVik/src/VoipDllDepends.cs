using System.Runtime.InteropServices;

namespace IxvaVik
{
    /// <summary>
    /// Exports of the VOIP hot-key interface library (UtilityVoipInterface.dll) used by the
    /// BaseUtilityAPI VOIP wrappers.
    /// </summary>
    static class VoipDllDepends
    {
        private const string VOIP_DLL_NAME = "UtilityVoipInterface.dll";

        [DllImport(VOIP_DLL_NAME, EntryPoint = "UT_IF_GetUserSelectedApp")]
        public static extern uint GetUserSelectedApp(bool bFlag);

        [DllImport(VOIP_DLL_NAME, EntryPoint = "UT_IF_GetSupportedAppCount")]
        public static extern uint GetSupportedAppCount();

        [DllImport(VOIP_DLL_NAME, EntryPoint = "UT_IF_GetKeyboardVersion")]
        public static extern uint GetKeyboardVersion();

        [DllImport(VOIP_DLL_NAME, EntryPoint = "UT_IF_SetUserSelectedApp")]
        public static extern bool SetUserSelectedApp(uint appName, bool bFlag);
    }

    /// <summary>A VOIP application entry of the interface library.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VoipInfo
    {
    }

    /// <summary>The VOIP applications the hot key can select (numbered by the interface library).</summary>
    public enum VoipSupportApp : uint
    {
    }
}
