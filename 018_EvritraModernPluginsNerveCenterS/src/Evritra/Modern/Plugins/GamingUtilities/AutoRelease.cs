/*
 * Holds a native handle together with the delegate that frees it, calling that delegate at most
 * once per assigned handle, either through Release or from the finalizer.
 */
using System;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    public class AutoRelease
    {
        private Func<IntPtr, bool> _release;
        private IntPtr _handle = IntPtr.Zero;
        public AutoRelease(Func<IntPtr, bool> callRelease)
        {
            _release = callRelease;
        }
        ~AutoRelease()
        {
            Release();
        }
        public IntPtr Handle
        {
            get
            {
                return _handle;
            }
            set
            {
                _handle = value;
            }
        }
        public void Release()
        {
            if (_release != null)
            {
                if (_handle != IntPtr.Zero)
                {
                    _release(_handle);
                    // Clearing the handle makes any later Release, including the finalizer's, do
                    // nothing.
                    _handle = IntPtr.Zero;
                }
            }
        }
    }
}
