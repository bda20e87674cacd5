/*
 * Reports USB charging support and state through one shared instance, which getInstance creates
 * lazily under a lock. Both state checks decode bits of the mode word from GetUSBMode and report
 * false when that word equals NoDevice. The support checks just return the stored flags.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Evritra.Modern.Plugins.ThinkDPMPlugin
{
	public partial class USBChargeAgent : IDisposable
	{
		private static object _obj;

		private static USBChargeAgent _instance;

		/// <summary>
		/// Returned as is by SupportUSBCharge; false unless assigned.
		/// </summary>
		private bool bUSBCharge;

		/// <summary>
		/// Returned as is by SupportUSBRapidCharge; false unless assigned.
		/// </summary>
		private bool bRapidCharge;

		static USBChargeAgent()
		{
			USBChargeAgent._obj = new object();
		}

		public static USBChargeAgent getInstance()
		{
			Monitor.Enter(USBChargeAgent._obj);
			if (USBChargeAgent._instance == null)
			{
				USBChargeAgent._instance = new USBChargeAgent();
			}
			Monitor.Exit(USBChargeAgent._obj);
			return USBChargeAgent._instance;
		}

		private void ReleaseManagedResources()
		{
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.ReleaseManagedResources();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsRapidChargeEnabled()
		{
			uint uSBMode;
			bool flag = false;
			uSBMode = this.GetUSBMode();
			if (uSBMode != NoDevice)
			{
				// Rapid charge counts as on when bit 3 is clear. Mode 2 gives 2 >> 3 = 0 and ~0 &
				// 1 = 1, so true; mode 8 gives false.
				flag = (~(uSBMode >> 3) & 1) != 0;
			}
			return flag;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsUSBChargeEnabled()
		{
			uint uSBMode;
			bool flag = false;
			uSBMode = this.GetUSBMode();
			if (uSBMode != NoDevice)
			{
				// USB charge counts as on when bit 1 is set. Mode 2 gives true and mode 8 gives
				// false.
				flag = (uSBMode >> 1 & 1) != 0;
			}
			return flag;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool SupportUSBCharge()
		{
			return this.bUSBCharge;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool SupportUSBRapidCharge()
		{
			return this.bRapidCharge;
		}
	}
}
