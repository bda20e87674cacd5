using System;
using System.Runtime.InteropServices;
using Evritra.Modern.Contracts.PowerProfile;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.ThinkDPMPlugin
{
	/// <summary>
	/// The USB charging device, through the vendor's USB-charging DLL: one mode word where bit 0/2 tell that
	/// always-on/rapid charging is supported, bit 1 that always-on charging is on, bit 3 that rapid charging is off,
	/// bit 4 that a power meter is present. 0xFFFFFFFF: no such device (or DLL).
	/// </summary>
	public partial class USBChargeAgent
	{
		private const uint NoDevice = 0xFFFFFFFF;

		[DllImport("UsbCharge.dll")]
		private static extern uint GetUSBChargeMode(out uint mode);

		[DllImport("UsbCharge.dll")]
		private static extern uint SetUSBChargeMode(uint mode);

		private USBChargeAgent()
		{
			uint mode = this.GetUSBMode();
			if (mode != NoDevice)
			{
				this.bUSBCharge = (mode & 0x01) != 0;
				this.bRapidCharge = (mode & 0x04) != 0;
			}
		}

		public uint GetUSBMode()
		{
			try
			{
				uint mode;
				return GetUSBChargeMode(out mode) == 0 ? mode : NoDevice;
			}
			catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
			{
				Logger.Log(Logger.LogSeverity.Informational, "No USB charging device: " + ex.Message);
				return NoDevice;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool EnableUSBCharge([MarshalAs(UnmanagedType.U1)] bool enable)
		{
			uint mode = this.GetUSBMode();
			return mode != NoDevice && SetUSBChargeMode(enable ? mode | 0x02u : mode & ~0x02u) == 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool EnableRapidCharge([MarshalAs(UnmanagedType.U1)] bool enable)
		{
			uint mode = this.GetUSBMode();
			return mode != NoDevice && SetUSBChargeMode(enable ? mode & ~0x08u : mode | 0x08u) == 0;
		}

		public YesNoType GetPowerMeter()
		{
			uint mode = this.GetUSBMode();
			return mode != NoDevice && (mode & 0x10) != 0 ? YesNoType.Yes : YesNoType.No;
		}
	}
}
