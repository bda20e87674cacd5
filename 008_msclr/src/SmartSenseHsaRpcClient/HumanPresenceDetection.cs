/*
 * Wraps a native client handle, held in _rpcClient, that reads and changes human-presence sensor
 * settings. Each setter copies the handle and makes one native call with its value converted to a
 * uint. A nonzero HRESULT from that call becomes a COMException, and the object is then kept
 * reachable. The StatusUpdated event starts native status callbacks on a thread pool thread when
 * its first handler is added, and stops them when its last handler is removed; raise_StatusUpdated
 * runs the handlers. Disposal stops callbacks, closes the handle and zeroes it, after which the
 * event accessors make no native calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
  
namespace SmartSenseHsaRpcClient
{
	public partial class HumanPresenceDetection : IDisposable
	{
		/// <summary>
		/// Each member is a distinct bit, so capabilities combine with bitwise OR; for example
		/// Approach | PresenceLeave is 0x12.
		/// </summary>
		public enum FeatureCapabilityType : uint
		{
			None				= (uint)0x0,
			SensorType			= (uint)0x1,
			Approach			= (uint)0x2,	
			ApproachDistance		= (uint)0x4,
			ApproachDistanceAdjust		= (uint)0x8,
			PresenceLeave			= (uint)0x10,
			PresenceLeaveWaitTime		= (uint)0x20,
			PresenceLeaveCameraAssist	= (uint)0x40,
			PresenceLeaveDistance		= (uint)0x80,
			PresenceLeaveDistanceAdjust	= (uint)0x100,
			VideoAutoPauseResume		= (uint)0x200,
			FaceIdRegistered 		= (uint)0x400,
			YogaMode			= (uint)0x800
		}

		public enum SensorType : uint
		{
			Unknown			= (uint)0x0,
			VL53L1			= (uint)0x1,
			VL53L5			= (uint)0x2
		}

		/// <summary>
		/// Near, Middle and Far are 0, 1 and 2, and the setter casts this number to a uint for the
		/// native call.
		/// </summary>
		public enum ApproachDistanceType : uint
		{
			Near			= (uint)0x0,
			Middle			= (uint)0x1,
			Far			= (uint)0x2	
		}

		public enum PresenceLeaveWaitTimeType : uint
		{
			Short			= (uint)0x0,
			Middle			= (uint)0x1,
			Long			= (uint)0x2
		}

		public enum PresenceLeaveDistanceType : uint
		{
			Near			= (uint)0x0,
			Middle			= (uint)0x1,
			Far			= (uint)0x2
		}		

		public enum VideoAutoPauseResumeVersionType : uint
		{
			V0			= (uint)0x0,
			V1			= (uint)0x1
		}

		/// <summary>
		/// Modes are single bits, so several can be enabled at once: Clamshell | Tent is 0x5, sent
		/// as one uint by SetEnabledYogaMode.
		/// </summary>
		public enum YogaModeType : uint
		{
			None			= (uint)0x0,
			Clamshell		= (uint)0x1,
			Stand			= (uint)0x2,
			Tent			= (uint)0x4,
			Pad			= (uint)0x8
		}		
		
		public delegate void HPDStatusUpdated();

		/// <summary>
		/// Every field but Capacity is nullable, so a reader must check HasValue before using a
		/// value.
		/// </summary>
		public struct HumanPresenceDetectionSetting
		{
			public bool					Capacity;
	
			public SensorType?				SensorType;
			public bool?					ApproachEnabled;
			public ApproachDistanceType?			ApproachDistance;
			public bool?					ApproachDistanceAutoAdjust;
			public bool?					PresenceLeaveEnabled;
			public PresenceLeaveWaitTimeType?		PresenceLeaveWaitTime;
			public bool?					PresenceLeaveCameraAssist;
			public PresenceLeaveDistanceType?		PresenceLeaveDistance;
			public bool?					PresenceLeaveDistanceAutoAdjust;
			public bool?					VideoAutoPauseResumeEnabled;
			public VideoAutoPauseResumeVersionType?		VideoAutoPauseResumeVersion;
			public bool?					FaceIdRegistered;
			public YogaModeType?				EnabledYogaMode;
		}	

		public event HPDStatusUpdated StatusUpdated
		{
			add
			{
				IntPtr pRpcClient = _rpcClient;

				// Callbacks are started only for the first handler and only while the client is
				// open; later handlers just join the delegate list.
				if (_statusUpdated == null && pRpcClient != IntPtr.Zero)
				{
					// The native start call is queued to a pool thread, so it never runs on the
					// thread that adds the handler.
					ThreadPool.QueueUserWorkItem(CallbackWorker);
				}

				_statusUpdated = (HPDStatusUpdated)Delegate.Combine(_statusUpdated, value);
			}

			remove
			{
				_statusUpdated = (HPDStatusUpdated)Delegate.Remove(_statusUpdated, value);

				// When the last handler leaves, native callbacks stop; adding a handler again
				// restarts them through the check in add.
				if (_statusUpdated == null)
				{
					IntPtr pRpcClient = _rpcClient;

					if (pRpcClient != IntPtr.Zero)
					{
						HPDRpcClientStopCallback(pRpcClient);
					}
				}
				// Keeps this object reachable until the native stop call has returned.
				GC.KeepAlive(this);
			}
		}

		public void raise_StatusUpdated()
		{
			// With no handlers this does nothing instead of throwing a null reference error.
			HPDStatusUpdated handler = _statusUpdated;
			if (handler != null)
			{
				handler();
			}
		}

		public void ResetAllSetting()
		{
			IntPtr pRpcClient = _rpcClient;
			int hr = ResetHPDAllSetting(pRpcClient);

			if (hr != 0)
			{
				throw new COMException("Failed to reset human presence detection setting", hr);
			}
			// Keeps the object alive until the native call returns, so collection cannot begin
			// while the copied handle is in use; each setter below ends the same way.
			GC.KeepAlive(this);
		}

		public void SetApproachEnabled([MarshalAs(UnmanagedType.U1)] bool enabled)
		{
			IntPtr pRpcClient = _rpcClient;
			// true is sent as 1 and false as 0.
			int hr = SetHPDApproachEnabled(pRpcClient, enabled ? 1u : 0u);

			if (hr != 0)
			{
				throw new COMException("Failed to set human presence detection approach enabled status", hr);
			}
			GC.KeepAlive(this);
		}

		public void SetApproachDistance(ApproachDistanceType distance)
		{
			IntPtr pRpcClient = _rpcClient;
			int hr = SetHPDApproachDistance(pRpcClient, (uint)distance);

			if (hr != 0)
			{
				throw new COMException("Failed to set human presence detection approach distance", hr);
			}
			GC.KeepAlive(this);
		}

		public void SetApproachDistanceAutoAdjust([MarshalAs(UnmanagedType.U1)] bool enabled)
		{
			IntPtr pRpcClient = _rpcClient;
			int hr = SetHPDApproachDistanceAutoAdjust(pRpcClient, enabled ? 1u : 0u);

			if (hr != 0)
			{
				throw new COMException("Failed to set human presence detection approach distance", hr);
			}
			GC.KeepAlive(this);
		}

		public void SetPresenceLeaveEnabled([MarshalAs(UnmanagedType.U1)] bool enabled)
		{
			IntPtr pRpcClient = _rpcClient;
			int hr = SetHPDPresenceLeaveEnabled(pRpcClient, enabled ? 1u : 0u);

			if (hr != 0)
			{
				throw new COMException("Failed to set human presence detection presence leave enabled status", hr);
			}
			GC.KeepAlive(this);
		}

		public void SetPresenceLeaveWaitTime(PresenceLeaveWaitTimeType waitTime)
		{
			IntPtr pRpcClient = _rpcClient;
			int hr = SetHPDPresenceLeaveWaitTime(pRpcClient, (uint)waitTime);

			if (hr != 0)
			{
				throw new COMException("Failed to set human presence detection presence leave wait time", hr);
			}
			GC.KeepAlive(this);
		}

		public void SetPresenceLeaveCameraAssist([MarshalAs(UnmanagedType.U1)] bool enabled)
		{
			IntPtr pRpcClient = _rpcClient;
			int hr = SetHPDPresenceLeaveCameraAssist(pRpcClient, enabled ? 1u : 0u);

			if (hr != 0)
			{
				throw new COMException("Failed to set human presence detection presence leave camera assist status", hr);
			}
			GC.KeepAlive(this);
		}

		public void SetPresenceLeaveDistance(PresenceLeaveDistanceType distance)
		{
			IntPtr pRpcClient = _rpcClient;
			int hr = SetHPDPresenceLeaveDistance(pRpcClient, (uint)distance);

			if (hr != 0)
			{
				throw new COMException("Failed to set human presence detection presence leave distance", hr);
			}
			GC.KeepAlive(this);
		}

		public void SetPresenceLeaveDistanceAutoAdjust([MarshalAs(UnmanagedType.U1)] bool enabled)
		{
			IntPtr pRpcClient = _rpcClient;
			int hr = SetHPDPresenceLeaveDistanceAutoAdjust(pRpcClient, enabled ? 1u : 0u);

			if (hr != 0)
			{
				throw new COMException("Failed to set human presence detection presence leave distance auto adjust enabled status", hr);
			}
			GC.KeepAlive(this);
		}

		public void SetVideoAutoPauseResume([MarshalAs(UnmanagedType.U1)] bool enabled)
		{
			IntPtr pRpcClient = _rpcClient;
			int hr = SetHPDVideoAutoPauseResume(pRpcClient, enabled ? 1u : 0u);

			if (hr != 0)
			{
				throw new COMException("Failed to set human presence detection video auto pause/resume enabled status", hr);
			}
			GC.KeepAlive(this);
		}

		public void SetEnabledYogaMode(YogaModeType yogaMode)
		{
			IntPtr pRpcClient = _rpcClient;
			// The whole flag mask goes to the native call as one uint; None sends 0.
			int hr = SetHPDEnabledYogaModeV2(pRpcClient, (uint)yogaMode);

			if (hr != 0)
			{
				throw new COMException("Failed to set human presence detection enabled yoga modes status", hr);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Runs the close steps once; the _disposed flag makes a second Dispose() call do nothing.
		/// </summary>
		private void DisposeImp()
		{
			if (!_disposed)
			{
				GC.KeepAlive(_handler);
				HandleDisposeImp();
				_disposed = true;
			}
		}

		private void HandleDisposeImp()
		{
			// Stops callbacks before closing the handle, then zeroes the field so the event
			// accessors skip native calls on a closed client.
			IntPtr pRpcClient = _rpcClient;

			HPDRpcClientStopCallback(pRpcClient);
			HPDRpcClientClose(pRpcClient);

			_rpcClient = IntPtr.Zero;
			GC.KeepAlive(this);
		}

		private void OnStatusUpdated()
		{
			raise_StatusUpdated();
		}

		private void CallbackWorker(object o)
		{
			// Reads the handle when the pool thread runs, not when the work was queued.
			IntPtr pRpcClient = _rpcClient;
			if (_statusUpdated != null && pRpcClient != IntPtr.Zero)
			{
				HPDRpcClientStartCallback(pRpcClient);
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Only the disposing path goes through the _disposed guard; the other path closes the
			// handle directly.
			if (disposing)
			{
				DisposeImp();
			}
			else
			{
				HandleDisposeImp();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}			

		/// <summary>
		/// Native client handle; IntPtr.Zero once disposed.
		/// </summary>
		private unsafe IntPtr _rpcClient;		
		private HPDStatusUpdated _statusUpdated;
		private HPDStatusUpdated _handler;
		private uint _version;
		private bool _disposed;		
	}
}
