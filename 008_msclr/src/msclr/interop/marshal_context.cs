/*
 * Items go into _clean_up_list, and Dispose() walks it from first to last, disposing each one that
 * implements IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace msclr.interop
{
	// Keeps the objects created during a conversion alive and disposes them together
	internal class marshal_context : IDisposable
	{
		internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

		public marshal_context()
		{
		}

		private void DisposeCleanUpList()
		{
			foreach (object item in _clean_up_list)
			{
				IDisposable cleanup = item as IDisposable;

				if (cleanup != null)
				{
					cleanup.Dispose();
				}
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// On the finalizer path the list is left alone, since its items may already have been
			// finalized.
			if (disposing)
			{
				DisposeCleanUpList();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
