using System;
using System.Runtime.InteropServices;
using static ElbeDex.SecurityCenter.WinBio.WinBioWrapper.Types;

namespace ElbeDex.SecurityCenter.WinBio
{
    class WinBioNative
    {
        // Use this function to find out what types of biometric factors have been enrolled for a specified user account.
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("Winbio.dll", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "WinBioGetEnrolledFactors")]
        public static extern uint WinBioGetEnrolledFactors(ref WINBIO_IDENTITY Identity, ref WINBIO_BIOMETRIC_TYPE EnrolledFactors);
         
        // Use this function to retrieve biometric unit schema information about the matching biometric units for a specified factor.
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("Winbio.dll", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "WinBioEnumBiometricUnits")]
        public static extern uint WinBioEnumBiometricUnits(WINBIO_BIOMETRIC_TYPE Factor, ref IntPtr UnitSchemaArray, ref int UnitCount);
        
        // Use the WinBioFree function to free memory that has been allocated by other WinBio functions.
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("Winbio.dll", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "WinBioFree")]
        public static extern uint WinBioFree(IntPtr Address);
    }
}
