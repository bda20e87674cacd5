/*
 * Declares two native entry points in RtsBgBlur.dll for reading and writing a blur profile, and a
 * 32-bit struct whose fields all overlay the same four bytes. Its properties decode that one
 * integer as bit fields: mode in bits 0-2, ctrl in bit 3, cap in bit 4 and reserved from bit 5 up.
 */
using System;
using System.Runtime.InteropServices;

namespace TalvoFen
{
    class BGBlurDll
    {
        [DllImport("RtsBgBlur.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetBlurProfile(ref IntPtr data);

        [DllImport("RtsBgBlur.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SetBlurProfile(Int32 key, Int32 value);

        /// <summary>
        /// Every field sits at offset 0, so writing data sets all the bit fields at once, and each
        /// setter changes only its own bits of the shared word.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct BgData
        {

            [FieldOffset(0)]
            public Int32 data;

            [FieldOffset(0)]
            uint _mode;
            [FieldOffset(0)]
            uint _ctrl;
            [FieldOffset(0)]
            uint _cap;
            [FieldOffset(0)]
            uint _reserved;

            // mode [2:0]
            public uint mode
            {
                get { return _mode & 0x7; }
                // The setter clears the low three bits and ORs in the masked value, so setting 9
                // stores 1 (9 & 7) and leaves bits 3 and up unchanged.
                set { _mode = (uint)((_mode & (~(UInt64)0x7)) | (value & 0x7)); }
            }

            // ctrl bit3
            public uint ctrl
            {
                get { return ((_ctrl >> 3) & 0x1); }
                set { _ctrl = (uint)((_ctrl & (~((UInt64)0x1 << 3))) | ((value & 0x1) << 3)); }
            }

            // cap bit4
            public uint cap
            {
                get { return ((_cap >> 4) & 0x1); }
                set { _cap = (uint)((_cap & (~((UInt64)0x1 << 4))) | ((value & 0x1) << 4)); }
            }

            // _reserved bit [31:5]
            public uint reserved
            {
                get { return ((_reserved >> 5) & 0xFFFFFFF); }
                // The low five bits are kept with 0x1F and the masked value is shifted above them.
                set { _reserved = (_reserved & 0X1F) | ((value & 0xFFFFFFF) << 5); }
            }
        }
    }
}
