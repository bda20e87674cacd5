using System;
using System.Runtime.InteropServices;

namespace ElbeDex.SecurityCenter.WinBio
{
    public static class WinBioWrapper
    {
        // Windows Biometric Framework and token types, as laid out by the Windows SDK.
        public static class Types
        {
            public const int SECURITY_MAX_SID_SIZE = 68;

            [Flags]
            public enum WINBIO_BIOMETRIC_TYPE : uint
            {
                WINBIO_NO_TYPE_AVAILABLE = 0x0,
                WINBIO_TYPE_FACIAL_FEATURES = 0x2,
                WINBIO_TYPE_FINGERPRINT = 0x8
            }

            public enum WINBIO_IDENTITY_TYPE : uint
            {
                WINBIO_ID_TYPE_SID = 3
            }

            [StructLayout(LayoutKind.Sequential)]
            public unsafe struct WINBIO_ACCOUNT_SID
            {
                public uint Size;
                public fixed byte Data[SECURITY_MAX_SID_SIZE];
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct WINBIO_IDENTITY
            {
                public WINBIO_IDENTITY_TYPE Type;
                public WINBIO_ACCOUNT_SID AccountSid;
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct SID_AND_ATTRIBUTES
            {
                public IntPtr Sid;
                public uint Attributes;
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct TOKEN_USER
            {
                public SID_AND_ATTRIBUTES User;
            }

            public enum TOKEN_INFORMATION_CLASS
            {
                TokenUser = 1
            }
        }
    }
}
