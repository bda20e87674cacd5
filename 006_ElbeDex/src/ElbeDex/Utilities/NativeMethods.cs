using System;
using System.Runtime.InteropServices;
using static ElbeDex.SecurityCenter.WinBio.WinBioWrapper.Types;

namespace ElbeDex.Utilities
{
    internal static class Advapi32Native
    {
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool OpenProcessToken(IntPtr processHandle, int desiredAccess, ref IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool GetTokenInformation(IntPtr tokenHandle, TOKEN_INFORMATION_CLASS tokenInformationClass, IntPtr tokenInformation, int tokenInformationLength, ref int returnLength);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CopySid(uint destinationSidLength, IntPtr destinationSid, IntPtr sourceSid);

        [DllImport("advapi32.dll")]
        public static extern uint GetLengthSid(IntPtr sid);
    }

    internal static class Kernel32Native
    {
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr handle);
    }
}
