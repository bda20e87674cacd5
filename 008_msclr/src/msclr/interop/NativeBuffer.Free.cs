using System;
using System.Runtime.InteropServices;

namespace msclr.interop
{
	internal partial class NativeBuffer
	{
		// Native memory here comes from the HGlobal heap, as in UnmanagedString
		private static unsafe void FreeNativeMemory(void* ptr)
		{
			if (ptr != null)
			{
				Marshal.FreeHGlobal((IntPtr)ptr);
			}
		}
	}
}
