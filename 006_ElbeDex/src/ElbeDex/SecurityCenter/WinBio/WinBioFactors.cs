/*
 * Queries Windows Biometric Framework enrollment data for the user running this process. The
 * current user identity is built in steps: open the process token with query access, read
 * TokenUser into a fixed 256-byte buffer, copy the SID into a new HGlobal block, and copy that
 * into the identity's inline SID storage before freeing the block. The identity can be passed to
 * the enrolled-factors query. The unit-count helper enumerates sensors for a factor type and frees
 * the returned array.
 */
using Evritra.Modern.Utilities.Services.Logging;
using ElbeDex.SecurityCenter.Utilities;
using ElbeDex.Utilities;
using System;
using static ElbeDex.SecurityCenter.WinBio.WinBioWrapper.Types;

namespace ElbeDex.SecurityCenter.WinBio
{
    // This class is used to get the information about the factors of the biometric technologies.
    class WinBioFactors
    {
        /// <summary>
        /// The standard access right passed to OpenProcessToken, which is enough to read TokenUser.
        /// </summary>
        public const int TOKEN_QUERY = 0x0008;

        /// <summary>
        /// Returns whatever factor mask the native call leaves in bioType. If the call leaves it
        /// untouched, the result is WINBIO_NO_TYPE_AVAILABLE, and the native return code goes only
        /// into a local.
        /// </summary>
        public static WINBIO_BIOMETRIC_TYPE GetWinBioEnrolledFactor(WINBIO_IDENTITY iDentity)
        {
            WINBIO_BIOMETRIC_TYPE bioType = WINBIO_BIOMETRIC_TYPE.WINBIO_NO_TYPE_AVAILABLE;
            uint ret = WinBioNative.WinBioGetEnrolledFactors(ref iDentity, ref bioType);
            return bioType;
        }


        // This function gets unit counts of WinBio.
        public static int GetWinBiometricUnitsCount(WINBIO_BIOMETRIC_TYPE bioType)
        {
            IntPtr unitSchemaArray = IntPtr.Zero;
            int unitCount = 0;

            // The schema array is freed only when units were reported. With a count of 0, nothing
            // is freed and 0 is returned.
            WinBioNative.WinBioEnumBiometricUnits(bioType, ref unitSchemaArray, ref unitCount);
            if (unitCount > 0)
            {
                WinBioNative.WinBioFree(unitSchemaArray);
            }
            return unitCount;
        }

        // Get the identity of the current user.
        public unsafe static WINBIO_IDENTITY GetCurrentUserIdentity()
        {
            // Type is set to SID up front, so when the SID lookup fails the caller still gets a
            // SID-typed identity with a default AccountSid.
            WINBIO_IDENTITY identity = new WINBIO_IDENTITY();
            identity.Type = WINBIO_IDENTITY_TYPE.WINBIO_ID_TYPE_SID;
            IntPtr userSid;

            if (GetCurUserSID(out userSid))
            {
               // Copies the SID into the identity's inline Data buffer, capped at
               // SECURITY_MAX_SID_SIZE. It then records the real length and frees the HGlobal copy
               // made by the token helper.
               Advapi32Native.CopySid((uint)SECURITY_MAX_SID_SIZE, (IntPtr)identity.AccountSid.Data, userSid);
                identity.AccountSid.Size = Advapi32Native.GetLengthSid(userSid);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(userSid);
	            identity.Type = WINBIO_IDENTITY_TYPE.WINBIO_ID_TYPE_SID; 
            }
            return identity;
        }

        /// <summary>
        /// On true, SID is a new HGlobal allocation that the caller must free with FreeHGlobal. The
        /// token handle is closed after the lookup, and an exception yields false.
        /// </summary>
        private static bool GetCurUserSID(out IntPtr SID)
        {
            int tokenQuery = TOKEN_QUERY;
            IntPtr tokenHandle = IntPtr.Zero;

            bool result = false;
            SID = IntPtr.Zero;

            try
            {
                result = Advapi32Native.OpenProcessToken(Kernel32Native.GetCurrentProcess(), tokenQuery, ref tokenHandle);
                if (result)
                {
                    result = ProcessTokenToSid(tokenHandle, out SID);

                    Kernel32Native.CloseHandle(tokenHandle);
                }

                return result;
            }
            catch(Exception)
            {
                return false;
            }
        }

        private static bool ProcessTokenToSid(IntPtr token, out IntPtr SID)
        {
            TOKEN_USER tokenUser = new TOKEN_USER();
            // Fixed 256-byte buffer for TOKEN_USER. If the token data needs more space,
            // GetTokenInformation returns false and so does this method.
            IntPtr ptrTokenUser = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);

            bool result = false;
            SID = IntPtr.Zero;
            try
            {
                int requiredSize = 256;
                result = Advapi32Native.GetTokenInformation(token, TOKEN_INFORMATION_CLASS.TokenUser, ptrTokenUser, requiredSize, ref requiredSize);

                if (result)
                {
                    tokenUser = (TOKEN_USER)System.Runtime.InteropServices.Marshal.PtrToStructure(ptrTokenUser, typeof(TOKEN_USER));
                    int sidLength = (int)Advapi32Native.GetLengthSid(tokenUser.User.Sid);
                    // The SID pointer inside TOKEN_USER points into ptrTokenUser, which is freed
                    // in finally, so the SID is copied into its own allocation first.
                    SID = System.Runtime.InteropServices.Marshal.AllocHGlobal(sidLength);
                    Advapi32Native.CopySid((uint)sidLength, SID, tokenUser.User.Sid);
                }

                return result;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrTokenUser);
            }
        }
    }
}
