/*
 * Wraps a 32-bit COM status code in a sequential struct so that the P/Invoke signatures can return
 * it directly, with success decided by the high severity bit. Equality compares the raw code and
 * also accepts boxed numbers. Conversions to and from int and uint are implicit, and failure codes
 * map to .NET exceptions through Marshal.
 */
using System;
using System.Runtime.InteropServices;

namespace ElbeDex.SecurityCenter.Utilities
{
    [StructLayout(LayoutKind.Sequential)]
    public struct HRESULT
    {
        public static HRESULT S_OK = new HRESULT(0);
        public static HRESULT S_FALSE = new HRESULT(1);
        public static HRESULT E_FAIL = new HRESULT(0x80004005);

        public uint hr;

        public HRESULT(uint hr)
        {
            this.hr = hr;
        }

        /// <summary>
        /// Bit 31 is the severity bit. 0x80004005 has it set, so it counts as Failed, while S_FALSE
        /// (1) counts as Success.
        /// </summary>
        public bool Success => (hr & 0x80000000) == 0;

        public bool Failed => (hr & 0x80000000) != 0;

        public override bool Equals(object obj)
        {
            // Numbers compare by value. For example, Equals(0) matches S_OK. The int -2147467259
            // makes ToUInt32 throw, and that exception is swallowed. It then matches 0x80004005
            // through the ToInt32 comparison.
            if (obj is HRESULT) return hr == ((HRESULT)obj).hr;

            try
            {
                if (Convert.ToUInt32(obj) == hr) return true;
            }
            catch { }

            try
            {
                if (Convert.ToInt32(obj) == (int)hr) return true;
            }
            catch { }

            return false;
        }

        public override int GetHashCode()
        {
            return hr.GetHashCode();
        }

        public Exception GetException()
        {
            if (Failed) return Marshal.GetExceptionForHR((int)hr);
            return null;
        }

        public void ThrowIfFailed()
        {
            if (Failed) Marshal.ThrowExceptionForHR((int)hr);
        }

        /// <summary>
        /// Failure codes print the message of the exception that Marshal builds for them. Success
        /// codes other than 0 and 1 print as hex, so 2 gives "HRESULT = 0x00000002".
        /// </summary>
        public override string ToString()
        {
            string str = GetException()?.Message;

            if (str == null)
            {
                switch (hr)
                {
                    case 0:
                        str = "S_OK";
                        break;
                    case 1:
                        str = "S_FALSE";
                        break;
                    default:
                        return string.Format("HRESULT = 0x{0:X8}", hr);
                }
            }

            return str;
        }

        public static bool operator ==(HRESULT left, HRESULT right) => left.hr == right.hr;

        public static bool operator !=(HRESULT left, HRESULT right) => left.hr != right.hr;

        #region Conversion Operators

        public static implicit operator HRESULT(uint hr)
        {
            return new HRESULT(hr);
        }

        /// <summary>
        /// The cast keeps the bit pattern, so -2147467259 becomes 0x80004005.
        /// </summary>
        public static implicit operator HRESULT(int hr)
        {
            return new HRESULT((uint)hr);
        }

        public static implicit operator uint(HRESULT hr)
        {
            return hr.hr;
        }

        public static implicit operator int(HRESULT hr)
        {
            return (int)hr.hr;
        }

        public static explicit operator Exception(HRESULT hr)
        {
            return hr.GetException();
        }
        #endregion
    }
}
