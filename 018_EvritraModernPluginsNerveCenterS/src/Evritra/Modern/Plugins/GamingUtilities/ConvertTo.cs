/*
 * Reads a struct of type T from the start of a byte array. It copies Marshal.SizeOf(T) bytes into
 * temporary unmanaged memory, which is freed even if the copy throws.
 */
using System;
using System.Runtime.InteropServices;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    internal class ConvertTo
    {
        public static T ByteToStructure<T>(byte[] dataBuffer)
        {
            object structure = null;
            int size = Marshal.SizeOf(typeof(T));
            IntPtr allocIntPtr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(dataBuffer, 0, allocIntPtr, size);
                structure = Marshal.PtrToStructure(allocIntPtr, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(allocIntPtr);
            }
            return (T)structure;
        }
    }
}
