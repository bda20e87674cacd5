/*
 * Holds a raw sbyte pointer to native memory and releases it through FreeNativeMemory.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{
	// Owns a native buffer and frees it when disposed
	internal partial class NativeBuffer : context_node_base, IDisposable
	{
		private unsafe sbyte* _ptr;

		private unsafe void ReleaseBuffer()
		{
			FreeNativeMemory((void*)_ptr);
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Frees the buffer on both the disposing and the finalizing path, since the flag is
			// not checked.
			ReleaseBuffer();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
