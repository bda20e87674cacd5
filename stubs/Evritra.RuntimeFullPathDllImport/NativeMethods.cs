// Stand-in for the maker's library that binds native exports: the kernel32 entry points it and its callers use
// to load a library by path and look up an export. Under Mono they go to stubs/native/kernel32.c (see the .dll.config).
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Evritra.RuntimeFullPathDllImport
{
    public static class NativeMethods
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern uint GetLongPathName(string lpszShortPath, StringBuilder lpszLongPath, int cchBuffer);
    }
}
