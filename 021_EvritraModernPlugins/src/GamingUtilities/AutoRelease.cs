/*
 * Pairs a native handle with a release callback and calls that callback once, either explicitly or
 * from the finalizer.
 */
using System;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    public class AutoRelease
    {
        private IntPtr _handle = IntPtr.Zero;
        private Func<IntPtr, bool> _release = null;
        public AutoRelease(Func<IntPtr, bool> callRelease)
        {
            _release = callRelease;
        }
        ~AutoRelease()
        {
            Release();
        }
        public void Release()
        {
            if (_release != null)
            {
                if (_handle != IntPtr.Zero)
                {
                    _release(_handle);
                    // Zeroing the handle makes later Release calls, including the finalizer's, do
                    // nothing.
                    _handle = IntPtr.Zero;
                }
            }
        }

        public IntPtr Handle { get => _handle; set => _handle = value; }
    }
}
